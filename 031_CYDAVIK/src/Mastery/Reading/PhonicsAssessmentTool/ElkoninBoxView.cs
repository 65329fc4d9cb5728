/*
 * Gives the controller the prefab's Transforms and its drop collider, each bound by the path in
 * its InjectReference attribute. DraggableTileParents is the only computed member. On first read
 * it builds a list of the Transforms under DraggableTilesRootParent and caches it in
 * _draggableTileParents.
 */
using System.Collections.Generic;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class ElkoninBoxView : View, IElkoninBoxView
    {
        [InjectReference("")]
        public Transform RootTransform { get; private set; }

        [InjectReference("PhonicAssessmentToolPrefab/TileDropCollider")]
        public BoxCollider TileDropCollider { get; private set; }

        [InjectReference("PhonicAssessmentToolPrefab/ElkoninTrayArea")]
        public Transform TrayParent { get; private set; }

        [InjectReference("PhonicAssessmentToolPrefab/ElkoninTrayArea/TilePlacementTracker")]
        public Transform TrayTilePlacementTracker { get; private set; }

        [InjectReference("PhonicAssessmentToolPrefab/MergeTileParent")]
        public Transform MergeTileParent { get; private set; }

        [InjectReference("PhonicAssessmentToolPrefab/DiscardedTileParent")]
        public Transform DiscardedTileParent { get; private set; }

        [InjectReference("PhonicAssessmentToolPrefab/DraggableTileParents")]
        public Transform DraggableTilesRootParent { get; private set; }
        
        public List<Transform> DraggableTileParents
        {
            get
            {
                // The list is rebuilt only while it is empty, so after the first successful read
                // every later read returns the same cached list.
                if (_draggableTileParents.Count == 0)
                {
                    // Unity's GetComponentsInChildren returns the object's own Transform first,
                    // then its descendants at any depth, so grandchildren are included too.
                    _draggableTileParents = new List<Transform>(DraggableTilesRootParent.GetComponentsInChildren<Transform>());
                    // Index 0 is DraggableTilesRootParent itself, so it is removed and only the
                    // descendants remain.
                    _draggableTileParents.RemoveAt(0);
                }
                
                return _draggableTileParents;
            }
        }

        [InjectReference("PhonicAssessmentToolPrefab/SliderParent/SliderLeftLimit")]
        public Transform SliderLeftLimit { get; private set; }

        [InjectReference("PhonicAssessmentToolPrefab/SliderParent/SliderRightLimit")]
        public Transform SliderRightLimit { get; private set; }

        [InjectReference("PhonicAssessmentToolPrefab/SliderParent/SliderGameObjectParent")]
        public Transform SliderGameObjectParent { get; private set; }

        [InjectReference("PhonicAssessmentToolPrefab/SubmitButtonGameObjectParent")]
        public Transform SubmitButtonGameObjectParent { get; private set; }
        
        /// <summary>
        /// Starts empty, which is what triggers the first lazy build in DraggableTileParents.
        /// </summary>
        private List<Transform> _draggableTileParents = new List<Transform>();
    }
}
