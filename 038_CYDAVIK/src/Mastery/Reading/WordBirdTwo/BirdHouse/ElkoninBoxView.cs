/*
 * Exposes the parts of an Elkonin box prefab as properties bound through InjectReference paths.
 * Each path names a child under the view, and a slash reaches deeper, as
 * TileParent/TilePlacementTracker does for the tracker inside TileParent. The box offers parents
 * for placed, merged and discarded tiles, a collider, a light VFX parent with its own tracker, and
 * the highlight prefab.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;


namespace CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse
{
    internal class ElkoninBoxView : View, IElkoninBoxView
    {
        [InjectReference("TileParent")]
        public Transform TileParent { get; private set; }
        
        [InjectReference("Collider")]
        public BoxCollider Collider { get; private set; }
        
        [InjectReference("TileParent/TilePlacementTracker")]
        public Transform TilePlacementTracker { get; private set; }
        
        [InjectReference("MergeTileParent")]
        public Transform MergeTileParent { get; private set; }
        
        [InjectReference("DiscardedTileParent")]
        public Transform DiscardedTileParent { get; private set; }
        
        [InjectReference("LightVfxParent")]
        public Transform LightVfxParent { get; private set; }
        
        [InjectReference("LightVfxParent/LightPlacementTracker")]
        public Transform LightVfxPlacementTracker { get; private set; }
        
        [InjectReference("PrefabsParent/VFX_Highlight_Persistent")]
        public GameObject LightVfxPrefab { get; private set; }
    }
}
