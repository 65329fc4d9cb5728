/*
 * A slot inside a SortingDropzone that holds at most one SortingDraggable as a child transform.
 * Whether it is taken is read from the hierarchy, not stored, so attaching and removing both
 * depend on parenting.
 */
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingAnchor : MonoBehaviour
    {
        private const float _tweenDuration = 0.2f;
        
        private SortingDropzone _parentDropzone;
        
        protected void Awake() => _parentDropzone = gameObject.GetComponentInParent<SortingDropzone>();
        
        public bool IsTaken => transform.GetComponentInChildren<SortingDraggable>() != null;
        public SortingDraggable AttachedDraggable => transform.GetComponentInChildren<SortingDraggable>();
        
        public bool AttachDraggable(SortingDraggable draggable, bool useTween = true)
        {
            // Returns false and changes nothing when a SortingDraggable already sits below this
            // anchor.
            if (IsTaken) return false;
            
            draggable.SetCurrentDropzone(_parentDropzone);
            draggable.transform.SetParent(transform);
            draggable.IsPlaced = true;

            // The draggable lands at local zero, centred on the anchor; the tween snaps to whole
            // units.
            if (useTween) draggable.transform.DOLocalMove(Vector3.zero, _tweenDuration, true);
            else draggable.transform.localPosition = Vector3.zero;
            
            return true;
        }
        
        public SortingDraggable RemoveDraggable()
        {
            // Clears only the dropzone link and the placed flag. The draggable stays parented
            // here, so IsTaken stays true until the caller moves it.
            if (!IsTaken) return null;
            
            AttachedDraggable.SetCurrentDropzone(null);
            AttachedDraggable.IsPlaced = false;
            return AttachedDraggable;
        }
    }
}
