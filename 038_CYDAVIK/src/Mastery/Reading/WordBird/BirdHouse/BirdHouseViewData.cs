/*
 * Holds the paths, animator parameter names, tags, layer name and spotlight settings that
 * BirdHouseView needs to bind its hierarchy. Each value is set once by the constructor and only
 * read afterwards; BirdHouseView reaches it through the model's ViewData in OnReady and in its
 * lookup methods. Paths are resolved below the view's root transform. Nothing is checked here, so
 * a wrong or swapped value shows only when the view resolves it.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.BirdHouse
{
    internal class BirdHouseViewData
    {
        public string DiscardBinGameObjectPath { get; private set; }

        /// <summary>
        /// Path of the child holding the main Animator, which takes the bird-house, button and
        /// pendulum parameters.
        /// </summary>
        public string AnimatorPath { get; private set; }
        /// <summary>
        /// DoneButtonPath is shown when the button is enabled and DoneButtonOffPath when it is
        /// disabled; both must contain DoneButtonMaterialChildPath, and the on object must also
        /// contain an FX_ButtonGlow child.
        /// </summary>
        public string DoneButtonPath { get; private set; }
        public string DoneButtonClickablePath { get; private set; }
        public string DoneButtonOffPath { get; private set; }
        public string PendulumPath { get; private set; }
        /// <summary>
        /// Resolved in order as positions 0 to 3 of GetTileDefaultPositionTransform.
        /// </summary>
        public string TilePositionOneLocatorPath { get; private set; }
        public string TilePositionTwoLocatorPath { get; private set; }
        public string TilePositionThreeLocatorPath { get; private set; }
        public string TilePositionFourLocatorPath { get; private set; }
        /// <summary>
        /// Word tile locators for indexes 0 to 2 of GetWordTileSnapTransform; the second one is
        /// also its fallback when an arrangement child is missing.
        /// </summary>
        public string WordTileOneLocatorPath { get; private set; }
        public string WordTileTwoLocatorPath { get; private set; }
        public string WordTileThreeLocatorPath { get; private set; }
        public string PendulumLocatorPath { get; private set; }
        public string DoneButtonLocatorPath { get; private set; }

        /// <summary>
        /// Composite format string given two arguments per spotlight: the 1-based spotlight number
        /// divided by 10 with integer division, and the number itself.
        /// </summary>
        public string SpotlightPathFormat { get; private set; }
        /// <summary>
        /// Sets the length of the view's Spotlights array; 0 gives an empty array.
        /// </summary>
        public int MaxSpotlights { get; private set; }

        /// <summary>
        /// The names from here to SliderFinishTrigger are parameter names on the main animator,
        /// handed out by GetBirdHouseAnimString.
        /// </summary>
        public string ResetTrigger { get; private set; }
        public string BirdHouseIdleTrigger { get; private set; }
        public string BirdHouseShakeTrigger { get; private set; }
        public string PendulumIdleTrigger { get; private set; }
        public string PendulumUpTrigger { get; private set; }
        public string PendulumSwingTrigger { get; private set; }
        public string HatchOpenFlag { get; private set; }
        public string ButtonDownTrigger { get; private set; }
        public string ButtonUpTrigger { get; private set; }
        public string DoorsOpenTrigger { get; private set; }
        public string DoorsCloseTrigger { get; private set; }
        public string SliderStartTrigger { get; private set; }
        public string SliderFinishTrigger { get; private set; }
        /// <summary>
        /// Bool parameter written directly by SetButtonEnabled; it has no enum mapping.
        /// </summary>
        public string ButtonEnableFlag { get; private set; }
        /// <summary>
        /// Despite their names, CuckooLocator and ChickeeLocator hold paths that the view resolves
        /// to transforms, as do SliderLeftExtreme and SliderRightExtreme.
        /// </summary>
        public string CuckooLocator{ get; private set; }
        public string ChickeeLocator{ get; private set; }
        public string TileDragLocatorZPath{ get; private set; }
        public string TileMorphEffectPath { get; private set; }
        /// <summary>
        /// The three tag strings are returned by GetBirdHouseAnimString; PendulumAnimatorLayerName
        /// selects the layer that IsCurrentPendulumTag inspects on the main animator.
        /// </summary>
        public string PendulumLeftTag{ get; private set; }
        public string PendulumRightTag{ get; private set; }
        public string PendulumIdleTag{ get; private set; }
        public string PendulumAnimatorLayerName{ get; private set; }
        public string SliderLeftExtreme { get; private set; }
        public string SliderRightExtreme { get; private set; }
        public string SliderPath { get; private set; }
        public string PendulumUpperRightPath { get; private set; }
        public string LeftStartPath { get; private set; }
        public string LeftToMidSmallPath { get; private set; }
        public string LeftToMidMediumPath { get; private set; }
        public string SliderAttractEffectPath { get; private set; }
        /// <summary>
        /// Child path searched under both the done-button on and off objects; each must have a
        /// Renderer there.
        /// </summary>
        public string DoneButtonMaterialChildPath { get; private set; }
        public string GroundColliderPath { get; private set; }
        /// <summary>
        /// One slot collider path per entry; the view builds its SlotColliders array in this order
        /// and length.
        /// </summary>
        public string[] TileSlotPaths { get; private set; }
        /// <summary>
        /// Path of the second Animator, which is used only for slider triggers.
        /// </summary>
        public string Slideranimatorpath { get; private set; }
        /// <summary>
        /// Slider trigger names returned by GetSliderAnimString; Slidermoveattract and
        /// Slidermovedefault serve the two position triggers.
        /// </summary>
        public string Sliderlightpulsetrigger { get; private set; }
        public string Sliderlightontrigger { get; private set; }
        public string Sliderlightofftrigger { get; private set; }
        public string Slidermoveattract { get; private set; }
        public string Slidermovedefault { get; private set; }

        /// <summary>
        /// Parameter order differs from property order: doneButtonOffPath comes before pendulumPath
        /// and doneButtonClickablePath, and spotlightPathFormat and maxSpotlights come after the
        /// locator paths. Since nearly all parameters are strings, a swapped argument still
        /// compiles and shows up only when the view resolves the wrong child.
        /// </summary>
        public BirdHouseViewData(string discardBinGameObjectPath,
            string animatorPath,
            string doneButtonPath,
            string doneButtonOffPath,
            string pendulumPath,
            string doneButtonClickablePath,
            string tilePositionOneLocatorPath,
            string tilePositionTwoLocatorPath,
            string tilePositionThreeLocatorPath,
            string tilePositionFourLocatorPath,
            string wordTileOneLocatorPath,
            string wordTileTwoLocatorPath,
            string wordTileThreeLocatorPath,
            string pendulumLocatorPath,
            string doneButtonLocatorPath,
            string spotlightPathFormat,
            int maxSpotlights,
            string resetTrigger,
            string birdHouseIdleTrigger,
            string birdHouseShakeTrigger,
            string pendulumIdleTrigger,
            string pendulumUpTrigger,
            string pendulumSwingTrigger,
            string hatchOpenFlag,
            string buttonDownTrigger,
            string buttonUpTrigger,
            string doorsOpenTrigger,
            string doorsCloseTrigger,
            string sliderStartTrigger,
            string sliderFinishTrigger,
            string buttonEnableFlag,
            string cuckooLocator,
            string chickeeLocator,
            string tileDragLocatorZPath,
            string tileMorphEffectPath,
            string pendulumLeftTag,
            string pendulumRightTag,
            string pendulumIdleTag,
            string pendulumAnimatorLayerName,
            string sliderLeftExtreme,
            string sliderRightExtreme,
            string sliderPath,
            string pendulumUpperRightPath,
            string leftStartPath,
            string leftToMidSmallPath,
            string leftToMidMediumPath,
            string sliderAttractEffectPath,
            string doneButtonMaterialChildPath,
            string groundColliderPath,
            string[] tileSlotPaths,
            string slideranimatorpath,
            string sliderlightpulsetrigger,
            string sliderlightontrigger,
            string sliderlightofftrigger,
            string slidermoveattract,
            string slidermovedefault) {
            DiscardBinGameObjectPath = discardBinGameObjectPath;
            AnimatorPath = animatorPath;
            DoneButtonPath = doneButtonPath;
            DoneButtonOffPath = doneButtonOffPath;
            DoneButtonClickablePath = doneButtonClickablePath;
            PendulumPath = pendulumPath;
            TilePositionOneLocatorPath = tilePositionOneLocatorPath;
            TilePositionTwoLocatorPath = tilePositionTwoLocatorPath;
            TilePositionThreeLocatorPath = tilePositionThreeLocatorPath;
            TilePositionFourLocatorPath = tilePositionFourLocatorPath;
            WordTileOneLocatorPath = wordTileOneLocatorPath;
            WordTileTwoLocatorPath = wordTileTwoLocatorPath;
            WordTileThreeLocatorPath = wordTileThreeLocatorPath;
            PendulumLocatorPath = pendulumLocatorPath;
            DoneButtonLocatorPath = doneButtonLocatorPath;
            ResetTrigger = resetTrigger;
            BirdHouseIdleTrigger = birdHouseIdleTrigger;
            BirdHouseShakeTrigger = birdHouseShakeTrigger;
            PendulumIdleTrigger = pendulumIdleTrigger;
            PendulumUpTrigger = pendulumUpTrigger;
            PendulumSwingTrigger = pendulumSwingTrigger;
            HatchOpenFlag = hatchOpenFlag;
            ButtonDownTrigger = buttonDownTrigger;
            ButtonUpTrigger = buttonUpTrigger;
            DoorsOpenTrigger = doorsOpenTrigger;
            DoorsCloseTrigger = doorsCloseTrigger;
            SliderStartTrigger = sliderStartTrigger;
            SliderFinishTrigger = sliderFinishTrigger;
            ButtonEnableFlag = buttonEnableFlag;
            SpotlightPathFormat = spotlightPathFormat;
            MaxSpotlights = maxSpotlights;
            CuckooLocator = cuckooLocator;
            ChickeeLocator = chickeeLocator;
            TileDragLocatorZPath = tileDragLocatorZPath;
            TileMorphEffectPath = tileMorphEffectPath;
            PendulumLeftTag = pendulumLeftTag;
            PendulumRightTag = pendulumRightTag;
            PendulumIdleTag = pendulumIdleTag;
            PendulumAnimatorLayerName = pendulumAnimatorLayerName;
            SliderLeftExtreme = sliderLeftExtreme;
            SliderRightExtreme = sliderRightExtreme;
            SliderPath = sliderPath;
            PendulumUpperRightPath = pendulumUpperRightPath;
            LeftStartPath = leftStartPath;
            LeftToMidSmallPath = leftToMidSmallPath;
            LeftToMidMediumPath = leftToMidMediumPath;
            SliderAttractEffectPath = sliderAttractEffectPath;
            DoneButtonMaterialChildPath = doneButtonMaterialChildPath;
            GroundColliderPath = groundColliderPath;
            // The array reference is kept, not copied, so later changes to the caller's array are
            // seen when OnReady reads it.
            TileSlotPaths = tileSlotPaths;
            Slideranimatorpath = slideranimatorpath;
            Sliderlightpulsetrigger = sliderlightpulsetrigger;
            Sliderlightontrigger = sliderlightontrigger;
            Sliderlightofftrigger = sliderlightofftrigger;
            Slidermoveattract = slidermoveattract;
            Slidermovedefault = slidermovedefault;
        }
    }
}
