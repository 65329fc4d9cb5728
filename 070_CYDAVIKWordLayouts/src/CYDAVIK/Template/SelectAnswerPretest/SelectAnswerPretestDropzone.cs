/*
 * A drop zone that holds at most one SelectAnswerPretestDraggable and counts as correct only while
 * a correct item is attached. Attaching a new item swaps out the earlier one and hands it back to
 * the caller. Collider depths move between -100 and 1, so the attached item sits in front.
 * Highlighting follows the same per-state rules as the draggable, and HighlightAttached forwards a
 * highlight to whatever item is attached.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.ReadingWordLayouts;
using CYDAVIK.Template.SelectAnswerPretest.Interfaces;
using UnityEngine;

namespace CYDAVIK.Template.SelectAnswerPretest
{
    public class SelectAnswerPretestDropzone : DropZoneBase, ISelectAnswerPretestItem
    {
        /// <summary>
        /// Collider depth given to the attached item; _originalZ is restored when the item is
        /// replaced or removed.
        /// </summary>
        private const float _attachedZ = -100.0f;
        private const float _originalZ = 1.0f;

        private PhotoshopData _data;
        public string Name => _data.Name;
        public GameObject GameObject => gameObject;
        public SelectAnswerPretestDraggable Attached => _attached;

        /// <summary>
        /// An empty zone is never correct; otherwise the attached item's own IsCorrect decides.
        /// </summary>
        public bool IsCorrect => _attached != null && _attached.IsCorrect;

        private GameObject _highlight;
        private GameObject _selectHighlight;
        private GameObject _caHighlight;
        private GameObject _waHighlight;

        private SelectAnswerPretestDraggable _attached;

        public void Setup(PhotoshopData data)
        {
            _data = data;
        }

        /// <summary>
        /// Same offset rule as the draggable: this record's X and Y minus the given record's, with
        /// z passed through.
        /// </summary>
        public Vector3 CalculateLocalPositionFromData(PhotoshopData data, float z) => new Vector3(_data.X - data.X, _data.Y - data.Y, z);

        public void SetHighlight(GameObject highlight)
        {
            _highlight = highlight;
        }

        public void SetSelectHighlight(GameObject highlight)
        {
            _selectHighlight = highlight;
        }

        public void SetCAHighlight(GameObject highlight)
        {
            _caHighlight = highlight;
        }

        public void SetWAHighlight(GameObject highlight)
        {
            _waHighlight = highlight;
        }

        public void Highlight(bool on, Color color)
        {
            if (_highlight != null)
            {
                _highlight.SetActive(on);
                _highlight.GetComponent<SpriteRenderer>().color = color;
            }
        }

        /// <summary>
        /// Each non-None state shows its dedicated object and hides the other two, or falls back to
        /// tinting the generic highlight; None clears all of them.
        /// </summary>
        public void Highlight(HighlightState highlightState)
        {
            switch (highlightState)
            {
                case HighlightState.None:
                    Highlight(false, SelectAnswerColorScheme.HighlightDict[HighlightState.None]);
                    _selectHighlight?.SetActive(false);
                    _caHighlight?.SetActive(false);
                    _waHighlight?.SetActive(false);
                    break;
                case HighlightState.Select:
                    if (_selectHighlight != null)
                    {
                        _selectHighlight.SetActive(true);
                        _caHighlight?.SetActive(false);
                        _waHighlight?.SetActive(false);
                    }
                    else Highlight(true, SelectAnswerColorScheme.HighlightDict[HighlightState.Select]);
                    break;
                case HighlightState.CorrectAnswer:
                    if (_caHighlight != null)
                    {
                        _caHighlight.SetActive(true);
                        _selectHighlight?.SetActive(false);
                        _waHighlight?.SetActive(false);
                    }
                    else Highlight(true, SelectAnswerColorScheme.HighlightDict[HighlightState.CorrectAnswer]);
                    break;
                case HighlightState.WrongAnswer:
                    if (_waHighlight != null)
                    {
                        _waHighlight.SetActive(true);
                        _selectHighlight?.SetActive(false);
                        _caHighlight?.SetActive(false);
                    }
                    else Highlight(true, SelectAnswerColorScheme.HighlightDict[HighlightState.WrongAnswer]);
                    break;
            }
        }

        /// <summary>
        /// A no-op while nothing is attached, for both overloads.
        /// </summary>
        public void HighlightAttached(bool on, Color color)
        {
            if (_attached != null)
            {
                _attached.Highlight(on, color);
            }
        }

        public void HighlightAttached(HighlightState state)
        {
            if ( _attached != null)
            {
                _attached.Highlight(state);
            }
        }

        protected override void OnInit()
        {
        }

        public override Transform GetDropTransform(IDragItem dragItem)
        {
            return transform;
        }

        /// <summary>
        /// Returns an empty array whether or not an item is attached.
        /// </summary>
        public override IDragItem[] GetDragItems()
        {
            return new List<IDragItem>().ToArray();
        }

        /// <summary>
        /// dragItem must be a SelectAnswerPretestDraggable, or the cast throws. Any earlier item
        /// gets its collider depth reset and is returned, but its current drop zone is not cleared
        /// here. The new item is pushed to the front and pointed at this zone.
        /// </summary>
        public override IDragItem AddDragItem(IDragItem dragItem)
        {
            IDragItem prev = null;

            if (_attached != null)
            {
                prev = _attached;
                ((SelectAnswerPretestDraggable)prev).SetColliderZ(_originalZ);
            }

            _attached = (SelectAnswerPretestDraggable)dragItem;
            _attached.SetColliderZ(_attachedZ);
            dragItem.SetCurrentDropZone(this);
            return prev;
        }

        /// <summary>
        /// A null argument means "release whatever is attached": that item tweens back to its
        /// origin parent and offset over 0.25 seconds. An item that is not the attached one still
        /// has its collider and drop zone reset, but the zone keeps its current item.
        /// </summary>
        public override void RemoveDragItem(IDragItem dragItem)
        {
            if (dragItem == null && _attached != null)
            {
                dragItem = _attached;
                dragItem.TweenTo(0.25f, dragItem.OriginParent, dragItem.OriginLocalOffset);
            }

            if (dragItem == null)
            {
                return;
            }

            if (_attached == dragItem)
            {
                _attached = null;
            }
            ((SelectAnswerPretestDraggable)dragItem).SetColliderZ(_originalZ);
            dragItem.SetCurrentDropZone(null);
        }

        /// <summary>
        /// Full as soon as one item is attached, so the zone never holds two.
        /// </summary>
        protected override bool CheckIfFull()
        {
            return _attached != null;
        }
    }
}
