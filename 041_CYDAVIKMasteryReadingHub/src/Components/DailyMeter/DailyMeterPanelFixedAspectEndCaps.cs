/*
 * Sizes a capsule-shaped panel and sets its transparency, as the meter does for its rainbow
 * overlay and edge glow. Width, Height and CanvasAlpha act on this object's own RectTransform and
 * CanvasGroup, looked up on each access, so a CanvasGroup must sit on the same GameObject.
 * UpdatePanel separately fits the center fill between the two end caps.
 */
using UnityEngine;

namespace CYDAVIK.MasteryReadingHub.Components.DailyMeter
{
    public class DailyMeterPanelFixedAspectEndCaps : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _widgetRoot;
        [SerializeField]
        private RectTransform _endCapLf;
        [SerializeField]
        private RectTransform _endCapRt;
        [SerializeField]
        private RectTransform _centerFill;

        public float CanvasAlpha
        {
            set
            {
                GetComponent<CanvasGroup>().alpha = value;
            }
        }

        public float Height
        {
            get
            {
                return GetComponent<RectTransform>().rect.height;
            }
            set
            {
                // Sets the size relative to the current anchors, so the rect's height becomes
                // exactly this value.
                GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value);
            }
        }

        public float Width
        {
            get
            {
                return GetComponent<RectTransform>().rect.width;
            }
            set
            {
                GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value);
            }
        }

        public void UpdatePanel()
        {
            // With any of the four references unassigned, the call does nothing; otherwise the
            // fill gets the root width minus both caps, for example 200 - 24 - 24 = 152.
            if (_widgetRoot != null && _endCapLf != null && _endCapRt != null && _centerFill != null)
            {
                float fillWidth = _widgetRoot.rect.width - _endCapLf.rect.width - _endCapRt.rect.width;
                _centerFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fillWidth);
            }
        }
    }
}
