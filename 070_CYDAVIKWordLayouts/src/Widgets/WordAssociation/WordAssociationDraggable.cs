/*
 * Wraps one draggable word item for the word association widget, exposing its layout record's name
 * and audio keys and switching which of its highlight objects is shown. Setup must run first,
 * since Name, the audio keys and CalculateLocalPositionFromData all read the stored record. Any of
 * the four injected highlight objects may stay null, and Highlight(HighlightState) then falls back
 * to tinting the generic highlight with a colour from WordAssociationColorScheme.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.WordLayouts.Widgets.WordAssociation.Interfaces;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordAssociation
{
    public class WordAssociationDraggable : DragItemBase, IWordAssociationItem
    {
        private PhotoshopData _data;
        private GameObject _highlight;
        private GameObject _selectHighlight;
        private GameObject _caHighlight;
        private GameObject _waHighlight;



        public string Name => _data.Name;
        public GameObject GameObject => gameObject;
        public string AudioAddressableKey => _data.AudioAddressableKey;
        public string FeedbackAudioAddressableKey => _data.FeedbackAudioAddressableKey;

        /// <summary>
        /// Keeps the BoxCollider's x and y size and replaces only its depth; the drop zone calls
        /// this when attaching or detaching, and the call fails if this object has no BoxCollider.
        /// </summary>
        public void SetColliderZ(float z)
        {
            var box = gameObject.GetComponent<BoxCollider>();
            box.size = new Vector3(box.size.x, box.size.y, z);
        }

        /// <summary>
        /// Set from outside; a drop zone reports itself correct only while an item with this flag
        /// set is attached.
        /// </summary>
        public bool IsCorrect { get; set; }
        
        /// <summary>
        /// Offset of this item from another layout record in the same units, e.g. own X 300 and
        /// given X 100 give x 200; Y is subtracted the same way and z is passed through unchanged.
        /// </summary>
        public Vector3 CalculateLocalPositionFromData(PhotoshopData data, float z)
        {
            return new Vector3(_data.X - data.X, _data.Y - data.Y, z);
        }

        public void Setup(PhotoshopData data)
        {
            _data = data;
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

        /// <summary>
        /// Shows or hides the generic highlight and tints its SpriteRenderer; does nothing when no
        /// generic highlight was set.
        /// </summary>
        public void Highlight(bool on, Color color)
        {
            if (_highlight != null) {
                _highlight.SetActive(on);
                _highlight.GetComponent<SpriteRenderer>().color = color;
            }
        }

        public void Highlight(HighlightState highlightState)
        {
            // A dedicated object for the state wins: it is shown and the other dedicated ones
            // hidden, without touching the generic highlight. Only when that object is null is the
            // generic highlight shown in the scheme colour for the state. None hides every
            // highlight.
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

        protected override void OnInit()
        {
        }
    }
}
