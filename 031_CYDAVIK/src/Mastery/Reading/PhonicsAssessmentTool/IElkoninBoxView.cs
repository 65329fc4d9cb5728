/*
 * View contract for the Elkonin box: exposes the transforms that parent the tray, merged,
 * discarded and draggable tiles, a drop BoxCollider, the slider's left and right limits, and the
 * slider and submit button parents.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public interface IElkoninBoxView : IView
    {
        Transform RootTransform { get; }
        BoxCollider TileDropCollider { get; }
        Transform TrayParent { get; }
        Transform TrayTilePlacementTracker { get; }
        Transform MergeTileParent { get; }
        Transform DiscardedTileParent { get; }
        Transform DraggableTilesRootParent { get; }
        List<Transform> DraggableTileParents { get; }
        Transform SliderLeftLimit { get; }
        Transform SliderRightLimit { get; }
        Transform SliderGameObjectParent { get; }
        Transform SubmitButtonGameObjectParent { get; }
    }
}
