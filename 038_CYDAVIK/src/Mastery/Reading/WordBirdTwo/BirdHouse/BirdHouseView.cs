/*
 * Gives other code typed handles to parts of the bird house scene. Each property carries an
 * InjectReference attribute, most with a slash-separated path string, and is typed as the
 * component the caller needs: Animator, Transform, Renderer, ParticleSystem or GameObject. Six
 * methods turn a private locator parent into a list of its descendant transforms, dropping the
 * parent itself from the front. Each list is built on the first call that finds its cached list
 * empty, and the same instance is returned after that. These methods therefore need their parent
 * properties to hold values before the first call, or the lookup on a null parent throws.
 */
using System.Collections.Generic;

using UnityEngine;

using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    internal class BirdHouseView : View, IBirdHouseView
    {
        /// <summary>
        /// Only RootObject carries the attribute with no path string; every other member below
        /// names one.
        /// </summary>
        [InjectReference]
        public GameObject RootObject { get; private set; }

        /// <summary>
        /// Most of the longer paths below start with this same BirdHouse_Components segment, so
        /// renaming that object would touch nearly every string in this class.
        /// </summary>
        [InjectReference("BirdHouse_Components")]
        public Animator   BirdHouseAnimator { get; private set; }

        // Chick location
        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/Locator_Chick")]
        public Transform ChickadeeSpawnLocation { get; private set; }

        // Cuckoo location
        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/Locator_Cuckoo")]
        public Transform CuckooSpawnLocation { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/Locator_Button")]
        public Transform SubmitButtonHelpingHandPos  { get; private set; }

        /// <summary>
        /// The next four paths extend this one: the On object, with its geometry and glow effect,
        /// and the Off object, with its own geometry, are both children of this collider object.
        /// </summary>
        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/BridHouse_Button_grp/BirdHouse_Ctrl_Button")]
        public GameObject SubmitButtonColliderObject { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/BridHouse_Button_grp/BirdHouse_Ctrl_Button/Button")]
        public GameObject SubmitButtonOnObject { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/BridHouse_Button_grp/BirdHouse_Ctrl_Button/Button/Button_Geo")]
        public Renderer SubmitButtonOnGeo { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/BridHouse_Button_grp/BirdHouse_Ctrl_Button/Button/FX_ButtonGlow")]
        public ParticleSystem SubmitButtonOnGlowEffect { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/BridHouse_Button_grp/BirdHouse_Ctrl_Button/Button_Off")]
        public GameObject SubmitButtonOffObject { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/BridHouse_Button_grp/BirdHouse_Ctrl_Button/Button_Off/Button_Geo")]
        public Renderer SubmitButtonOffGeo { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/BirdHouse_Slider_grp/BirdHouse_Ctrl_Slider/GlobalSlider_Prefab")]
        public Animator   SliderAnimator { get; private set; }

        /// <summary>
        /// These two, like the tray and tile locators further down, use short names instead of the
        /// long BirdHouse_Components chain.
        /// </summary>
        [InjectReference("SliderLeftExtreme")]
        public Transform SliderLeftExtremePos { get; private set; }

        [InjectReference("SliderRightExtreme")]
        public Transform SliderRightExtremePos { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/BirdHouse_Pendulum_grp/BirdHouse_Ctrl_Pendulum/Pendulum_Geo")]
        public GameObject PendulumObject { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/Locator_Pendulum")]
        public Transform PendulumHelpingHandPos { get; private set; }

        [InjectReference("BirdHouse_Components/BirdHouse_Base_grp/BridHouse_Ctrl_Base/BirdHouse_Base_ROT_grp/BridHouse_Ctrl_Base_ROT/BirdHouse_Mesh/Birdhouse_Geo")]
        public GameObject GroundObject { get; private set; }

        [InjectReference("ElkoninBoxTray")]
        public GameObject ElkoninBoxParent { get; private set; }

        /// <summary>
        /// Each of the six private Transform parents from here on feeds exactly one of the list
        /// methods below and has no other reader in this class.
        /// </summary>
        [InjectReference("DraggableTilesStartingLocations/FiveTileSetup")]
        private Transform _fiveTilesDraggableTileParent   { get; set; }

        [InjectReference("UnusedTileOutroExitLocations/FiveTileSetup")]
        private Transform _fiveTilesUnusedTileExitOutroParent   { get; set; }

        [InjectReference("BossTilesStartingLocations")]
        private Transform _draggableBossTileParent   { get; set; }

        [InjectReference("Tile_Drag_Locator_Z")]
        public Transform TileDragZParent { get; private set; }

        /// <summary>
        /// The position tracker is public and used directly, while its Start, Middle and End
        /// siblings are private and reached only through their list methods.
        /// </summary>
        [InjectReference("IsolationTileLocations/PositionTracker")]
        public Transform IsolationTrayTileEntryPositionTracker { get; private set; }

        [InjectReference("IsolationTileLocations/Start")]
        private Transform _draggableIsolationTrayTileEntryStartParent { get; set; }

        [InjectReference("IsolationTileLocations/Middle")]
        private Transform _draggableIsolationTrayTileEntryMiddleParent { get; set; }

        [InjectReference("IsolationTileLocations/End")]
        private Transform _draggableIsolationTrayTileEntryEndParent { get; set; }

        [InjectReference("Tile_Morph_VFX")]
        public ParticleSystem TileMorphVfx { get; private set; }

        /// <summary>
        /// An empty list doubles as the not-yet-built marker, so if a build leaves nothing after
        /// removing the parent, every later call builds the list again instead of reusing it.
        /// </summary>
        private List<Transform> _draggableTileParentTransforms = new List<Transform>();
        // note this function will return the tile objects in the side view model tray
        public List<Transform> DraggableTileParentTransforms() {
            // Example: a FiveTileSetup parent with five active child locators yields six
            // transforms with the parent first, so after RemoveAt(0) the list holds the five
            // children in hierarchy order. If a locator had a child of its own, that child would
            // be included too and would shift the later indexes.
            if (_draggableTileParentTransforms.Count == 0) {
                // GetComponentsInChildren searches the whole subtree, not just direct children,
                // and by default skips inactive objects, so an inactive locator is left out and
                // every index after it moves down by one.
                _draggableTileParentTransforms = new List<Transform>(_fiveTilesDraggableTileParent.GetComponentsInChildren<Transform>());
                // remove the first child here as it is a parent reference
                _draggableTileParentTransforms.RemoveAt(0);
            }

            // The cached list itself is returned, not a copy. A caller that adds or removes items
            // changes what every later call sees, and clearing it forces a rebuild on the next
            // call.
            return _draggableTileParentTransforms;
        }

        private List<Transform> _unusedTileExitOutroParentTransforms = new List<Transform>();
        // note this function will return the exit tray locator positions
        public List<Transform> UnusedTileExitOutroParentTransforms() {
            // Uses the same lazy build as DraggableTileParentTransforms, but reads the
            // FiveTileSetup parent under UnusedTileExitOutroExitLocations and has its own cache.
            if (_unusedTileExitOutroParentTransforms.Count == 0) {
                _unusedTileExitOutroParentTransforms = new List<Transform>(_fiveTilesUnusedTileExitOutroParent.GetComponentsInChildren<Transform>());
                // remove the first child here as it is a parent reference
                _unusedTileExitOutroParentTransforms.RemoveAt(0);
            }

            return _unusedTileExitOutroParentTransforms;
        }

        private List<Transform> _draggableBossTileParentTransforms = new List<Transform>();
        // note this function will return the boss tile starting locator positions
        public List<Transform> DraggableBossTileParentTransforms() {
            // Boss locators come from their own parent rather than a FiveTileSetup child, so the
            // list length is however many active descendants that parent has.
            if (_draggableBossTileParentTransforms.Count == 0) {
                _draggableBossTileParentTransforms = new List<Transform>(_draggableBossTileParent.GetComponentsInChildren<Transform>());
                // remove the first child here as it is a parent reference
                _draggableBossTileParentTransforms.RemoveAt(0);
            }

            return _draggableBossTileParentTransforms;
        }

        private List<Transform> _draggableIsolationTrayTileEntryStartTransforms = new List<Transform>();
        // note this function will return the isolation tray entry tray start locator positions
        public List<Transform> DraggableIsolationTrayTileEntryStartTransforms() {
            // The Start, Middle and End isolation lists each keep a separate cache, so building
            // one leaves the other two unbuilt until they are called.
            if (_draggableIsolationTrayTileEntryStartTransforms.Count == 0) {
                _draggableIsolationTrayTileEntryStartTransforms = new List<Transform>(_draggableIsolationTrayTileEntryStartParent.GetComponentsInChildren<Transform>());
                // remove the first child here as it is a parent reference
                _draggableIsolationTrayTileEntryStartTransforms.RemoveAt(0);
            }

            return _draggableIsolationTrayTileEntryStartTransforms;
        }

        private List<Transform> _draggableIsolationTrayTileEntryMiddleTransforms = new List<Transform>();
        // note this function will return the isolation tray entry tray middle locator positions
        public List<Transform> DraggableIsolationTrayTileEntryMiddleTransforms() {
            if (_draggableIsolationTrayTileEntryMiddleTransforms.Count == 0) {
                _draggableIsolationTrayTileEntryMiddleTransforms = new List<Transform>(_draggableIsolationTrayTileEntryMiddleParent.GetComponentsInChildren<Transform>());
                // remove the first child here as it is a parent reference
                _draggableIsolationTrayTileEntryMiddleTransforms.RemoveAt(0);
            }

            return _draggableIsolationTrayTileEntryMiddleTransforms;
        }

        private List<Transform> _draggableIsolationTrayTileEntryEndTransforms = new List<Transform>();
        // note this function will return the isolation tray entry tray end locator positions
        public List<Transform> DraggableIsolationTrayTileEntryEndTransforms() {
            if (_draggableIsolationTrayTileEntryEndTransforms.Count == 0) {
                _draggableIsolationTrayTileEntryEndTransforms = new List<Transform>(_draggableIsolationTrayTileEntryEndParent.GetComponentsInChildren<Transform>());
                // remove the first child here as it is a parent reference
                _draggableIsolationTrayTileEntryEndTransforms.RemoveAt(0);
            }

            return _draggableIsolationTrayTileEntryEndTransforms;
        }
    }
}
