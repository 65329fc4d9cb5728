/*
 * A draggable answer item whose name, audio keys and position come from a PhotoshopData record,
 * and which shows its state through optional highlight objects. Setup must run before any
 * data-backed property or CalculateLocalPositionFromData is used, since they all read the stored
 * record. Highlight(HighlightState) prefers a dedicated object for each state and falls back to
 * tinting the generic highlight sprite with the colour from SelectAnswerColorScheme. SetColliderZ
 * lets a drop zone push the item's collider forward or back when it is attached or released.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Template.SelectAnswerPretest;
using CYDAVIK.Template.SelectAnswerPretest.Interfaces;
using UnityEngine;

namespace CYDAVIK.ReadingWordLayouts
{
    public class SelectAnswerPretestDraggable : DragItemBase, ISelectAnswerPretestItem
    {
        private PhotoshopData _data;
        public string Name => _data.Name;
        public GameObject GameObject => gameObject;
        public string AudioAddressableKey => _data.AudioAddressableKey;
        public string FeedbackAudioAddressableKey => _data.FeedbackAudioAddressableKey;
        
        /// <summary>
        /// Only the BoxCollider depth changes; x and y sizes are kept. The drop zone sets it to
        /// -100 on attach and back to 1 on release.
        /// </summary>
        public void SetColliderZ(float z)
        {
            var col = gameObject.GetComponent<BoxCollider>();
            col.size = new Vector3(col.size.x, col.size.y, z);
        }

        public bool IsCorrect { get; set; }
        /// <summary>
        /// Gives this item's position relative to another record. For example, with _data at (300,
        /// 200) and data at (100, 50), the result is (200, 150, z); Y is subtracted as is, not
        /// flipped.
        /// </summary>
        public Vector3 CalculateLocalPositionFromData(PhotoshopData data, float z) => new Vector3(_data.X - data.X, _data.Y - data.Y , z );

        public void Setup(PhotoshopData data)
        {
            _data = data;
        }

        private GameObject _highlight;
        private GameObject _selectHighlight;
        private GameObject _caHighlight;
        private GameObject _waHighlight;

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
        /// Does nothing when no generic highlight was set. Otherwise it toggles that object and
        /// tints its SpriteRenderer, which must be present.
        /// </summary>
        public void Highlight(bool on, Color color)
        {
            if (_highlight != null)
            {
                _highlight.SetActive(on);
                _highlight.GetComponent<SpriteRenderer>().color = color;
            }
        }

        /// <summary>
        /// For each non-None state, a dedicated object, if set, is shown and the other two
        /// dedicated objects are hidden, while the generic highlight is left untouched. Without a
        /// dedicated object, the generic highlight is switched on in that state's colour.
        /// </summary>
        public void Highlight(HighlightState highlightState)
        {
            switch (highlightState)
            {
                // None hides the generic highlight and all three dedicated objects, so it is the
                // one state that clears everything.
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

        protected override void OnInit()
        {
        }
    }
}
