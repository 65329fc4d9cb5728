/*
 * Exposes the score tree's animator, nest, outro spawn points and swing locator, found by
 * hierarchy paths. The nest baskets and drop locations are built lazily from every Transform
 * beneath their parent objects and then cached. ScoreTreeController reads both lists, hiding
 * baskets and placing tiles by index, so the child order in the hierarchy sets which basket and
 * drop slot belong to each round.
 */
using System.Collections.Generic;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree {
    internal class ScoreTreeView : View, IScoreTreeView {
        [InjectReference]
        public UnityEngine.GameObject RootObject { get; private set; }

        [InjectReference("TreeScoreCard")]
        public UnityEngine.Animator ScoreTreeAnimator { get; private set; }
        
        [InjectReference("TreeScoreCard/Tree_Base_grp/Tree_Ctrl_Base/Base_Mesh/Chickadee_Nest")]
        public UnityEngine.Transform ChickadeeNest { get; private set; }
        
        [InjectReference("OutroLocations/Chick_SpawnLocation")]
        public UnityEngine.Transform ChickSpawnLocation { get; private set; }
        
        [InjectReference("OutroLocations/TileRunner_SpawnLocation")]
        public UnityEngine.Transform TileRunnerSpawnLocation { get; private set; }
        
        [InjectReference("OutroLocations/TileHideNSeek_SpawnLocation")]
        public UnityEngine.Transform TileHideAndSeekSpawnLocation { get; private set; }
        
        [InjectReference("TreeScoreCard/Tree_Base_grp/Tree_Ctrl_Base/Baskets_Mesh")]
        private UnityEngine.Transform _nestBasketsParent { get; set; }
        
        [InjectReference("DropLocations")]
        private UnityEngine.Transform _dropLocationsParent { get; set; }
        
        [InjectReference("Locator_Swing")]
        public UnityEngine.Transform SwingLocatorTransform { get; private set; }

        /// <summary>
        /// Built on first read and cached while non-empty; an empty result is rebuilt on every
        /// read.
        /// </summary>
        public List<UnityEngine.Transform> NestBaskets {
            get {
                if (_nestBaskets.Count == 0) {
                    // GetComponentsInChildren returns the parent's own Transform first, then every
                    // active descendant in hierarchy order, not only direct children; inactive
                    // baskets are left out, and ScoreTreeController.Setup reads this list before
                    // hiding any.
                    _nestBaskets = new List<UnityEngine.Transform>(_nestBasketsParent.GetComponentsInChildren<UnityEngine.Transform>());
                    // Drops the parent's own Transform so that index 0 is the first basket.
                    _nestBaskets.RemoveAt(0);
                }

                return _nestBaskets;
            }
        }
        
        public List<UnityEngine.Transform> DropLocations {
            get {
                if (_dropLocations.Count == 0) {
                    // Same lookup as the baskets: the parent comes first, then all active
                    // descendants in order.
                    _dropLocations = new List<UnityEngine.Transform>(_dropLocationsParent.GetComponentsInChildren<UnityEngine.Transform>());
                    // Removing the parent makes index i match the i-th tile added to the score
                    // tree.
                    _dropLocations.RemoveAt(0);
                }

                return _dropLocations;
            }
        }

        /// <summary>
        /// Start empty so that the first read of each property triggers the lookup.
        /// </summary>
        private List<UnityEngine.Transform> _nestBaskets = new List<UnityEngine.Transform>();
        private List<UnityEngine.Transform> _dropLocations = new List<UnityEngine.Transform>();
    }
}
