/*
 * Drop target in the word association widget that holds at most one WordAssociationDraggable at a
 * time. AddDragItem swaps in a new item and hands back the one it displaced, while RemoveDragItem
 * detaches a given item or, when passed null, sends the current one back to its origin. Attaching
 * sets the item's collider depth to _attachedZ and detaching restores _originalZ. Correctness and
 * highlighting of the attached item can be read or driven through the zone, and the layout-record
 * setup and highlight rules match the draggable's.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.WordLayouts.Widgets.WordAssociation.Interfaces;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordAssociation
{
    public class WordAssociationDropzone : DropZoneBase, IWordAssociationItem
    {
        private const float _attachedZ = -100f;
        private const float _originalZ = 1f;
        private PhotoshopData _data;
        private GameObject _highlight;
        private GameObject _selectHighlight;
        private GameObject _caHighlight;
        private GameObject _waHighlight;

        private WordAssociationDraggable _attached;

        public string Name => _data.Name;
        public GameObject GameObject => gameObject;
        public WordAssociationDraggable Attached => _attached;

        /// <summary>
        /// False while empty, so an empty zone never counts as correct.
        /// </summary>
        public bool IsCorrect => _attached != null && _attached.IsCorrect;


        public void Setup(PhotoshopData data)
        {
            _data = data;
        }

        public Vector3 CalculateLocalPositionFromData(PhotoshopData data, float z)
        {
            return new Vector3(_data.X - data.X, _data.Y - data.Y, z);
        }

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
            if (_highlight != null) {
                _highlight.SetActive(on);
                _highlight.GetComponent<SpriteRenderer>().color = color;
            }
        }

        /// <summary>
        /// Same rules as the draggable: a dedicated state object wins and hides the other dedicated
        /// ones, otherwise the generic highlight is tinted from the colour scheme.
        /// </summary>
        public void Highlight(HighlightState highlightState)
        {
            switch (highlightState) {
                case HighlightState.None:
                    Highlight(false, WordAssociationColorScheme.HighlightDict[HighlightState.None]);

                    _selectHighlight?.SetActive(false);
                    _caHighlight?.SetActive(false);
                    _waHighlight?.SetActive(false);

                    break;
                case HighlightState.Select:
                    if (_selectHighlight != null) {
                        _selectHighlight.SetActive(true);
                        _caHighlight?.SetActive(false);
                        _waHighlight?.SetActive(false);
                    } else
                        Highlight(true, WordAssociationColorScheme.HighlightDict[HighlightState.Select]);
                    break;
                case HighlightState.CorrectAnswer:
                    if (_caHighlight != null) {
                        _caHighlight.SetActive(true);
                        _selectHighlight?.SetActive(false);
                        _waHighlight?.SetActive(false);
                    } else
                        Highlight(true, WordAssociationColorScheme.HighlightDict[HighlightState.CorrectAnswer]);
                    break;
                case HighlightState.WrongAnswer:
                    if (_waHighlight != null) {
                        _waHighlight.SetActive(true);
                        _selectHighlight?.SetActive(false);
                        _caHighlight?.SetActive(false);
                    } else
                        Highlight(true, WordAssociationColorScheme.HighlightDict[HighlightState.WrongAnswer]);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing while no item is attached.
        /// </summary>
        public void HighlightAttached(bool on, Color color)
        {
            if (_attached != null) {
                _attached.Highlight(on, color);
            }
        }

        public void HighlightAttached(HighlightState state)
        {
            if (_attached != null) {
                _attached.Highlight(state);
            }
        }

        protected override void OnInit()
        {
        }

        /// <summary>
        /// Every item is parented to the zone's own transform, whichever item it is.
        /// </summary>
        public override Transform GetDropTransform(IDragItem dragItem)
        {
            return transform;
        }

        public override IDragItem[] GetDragItems()
        {
            var dragItems = new List<IDragItem>();
            
            return dragItems.ToArray();
        }

        /// <summary>
        /// Only one item fits: an existing attachment is displaced, its collider depth reset to 1,
        /// and returned so the caller can deal with it; null comes back when the zone was empty.
        /// The new item must be a WordAssociationDraggable or the cast throws.
        /// </summary>
        public override IDragItem AddDragItem(IDragItem dragItem)
        {
            IDragItem removed = null;
            if (_attached != null) {
                removed = _attached;
                (removed as WordAssociationDraggable).SetColliderZ(_originalZ);
            }

            _attached = (WordAssociationDraggable) dragItem;
            // The new item's collider depth becomes -100 before it registers this zone as its
            // current one.
            _attached.SetColliderZ(_attachedZ);
            dragItem.SetCurrentDropZone(this);

            return removed;
        }

        /// <summary>
        /// Passing null means detach whatever is attached; that item is also tweened back to its
        /// origin parent and offset over 0.25 seconds. An item passed explicitly is not tweened
        /// here.
        /// </summary>
        public override void RemoveDragItem(IDragItem dragItem)
        {
            if (dragItem == null) {
                if (_attached != null) {
                    dragItem = _attached;            
                    dragItem.TweenTo(0.25f, dragItem.OriginParent, dragItem.OriginLocalOffset);
                }
            }

            // Null with nothing attached leaves the zone unchanged.
            if (dragItem == null) {
                return;
            }
            
            // An item that is not the attached one still has its collider depth reset and its
            // current zone cleared, but the attachment stays.
            if (_attached == dragItem) {
                _attached = null;
            }

            (dragItem as WordAssociationDraggable).SetColliderZ(_originalZ);
            dragItem.SetCurrentDropZone(null);
        }

        /// <summary>
        /// Full as soon as one item is attached.
        /// </summary>
        protected override bool CheckIfFull()
        {
            return _attached != null;
        }
    }
}
