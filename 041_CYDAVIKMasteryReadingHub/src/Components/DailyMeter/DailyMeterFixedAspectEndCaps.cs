/*
 * Lays out a capsule progress bar with fixed-aspect end caps from a progress value between 0 and
 * 100. Each assignment to ProgressPercent clamps the value and calls UpdateBar. UpdateBar scales
 * the bar by one animation curve and widens the bar sizer between its minimum width and the root
 * width by another. It then fits the center fill between the two end caps.
 */
using UnityEngine;

namespace CYDAVIK.MasteryReadingHub.Components.DailyMeter
{
    public class DailyMeterFixedAspectEndCaps : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _barRoot;
        [SerializeField]
        private RectTransform _barMinSizer;
        [SerializeField]
        private RectTransform _barSizer;
        [SerializeField]
        private RectTransform _barScaler;
        [SerializeField]
        private RectTransform _endCapLf;
        [SerializeField]
        private RectTransform _endCapRt;
        [SerializeField]
        private RectTransform _centerFill;

        [SerializeField]
        private AnimationCurve _progressRamp;
        [SerializeField]
        private AnimationCurve _scaleRamp;

        [Range(0f, 100f)]
        [SerializeField]
        private float _progressPercent;
        public float ProgressPercent
        {
            get => _progressPercent;
            set
            {
                // Out-of-range values are stored clamped, so 150 becomes 100 and -5 becomes 0, and
                // every assignment lays the bar out again at once.
                _progressPercent = Mathf.Clamp(value, 0, 100.0f);
                UpdateBar();
            }
        }
        public void UpdateBar()
        {
            float barScalerScale = _scaleRamp.Evaluate(ProgressPercent / 100.0f);
            // Uniform scale on all three axes, read from the scale curve at progress 0 to 1.
            _barScaler.localScale = new Vector3(barScalerScale, barScalerScale, barScalerScale);

            float maxBarDelta = CalculateMaxBarDelta();
            // For example, a root of 300 and a minimum of 60 give a delta of 240, and a ramp value
            // of 0.5 makes the sizer 180 wide.
            float bubbleScale = _progressRamp.Evaluate(ProgressPercent / 100.0f);
            // The width is the minimum width (the minimum sizer's rect) plus the ramp's share of the
            // spare room. The spare room is the root width minus the minimum sizer's width.
            _barSizer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxBarDelta * bubbleScale + _barMinSizer.rect.width);

            // The center fill gets the width just set above, minus both caps; for example, 180
            // minus two 30-wide caps gives 120.
            float fillWidth = _barSizer.rect.width - _endCapLf.rect.width - _endCapRt.rect.width;
            _centerFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fillWidth);
        }

        private float CalculateMaxBarDelta()
        {
            float barRootWidth = _barRoot.rect.width;
            float barMinSizerWidth = _barMinSizer.rect.width;
            return barRootWidth - barMinSizerWidth;
        }
    }
}
