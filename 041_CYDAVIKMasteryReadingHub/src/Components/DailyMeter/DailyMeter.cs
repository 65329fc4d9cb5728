/*
 * Drives a daily progress meter: a capsule bar whose fill is laid out by a
 * DailyMeterFixedAspectEndCaps, with a rainbow overlay and an edge glow handled by panel
 * components. SetProgressPercent snaps the fill to a value, while UpdateProgressAsync animates it
 * upward one frame at a time. After each change, UpdateBar sizes the bar root from the background
 * capsule, fits and fades the rainbow overlay, then stretches the top shine. The overlay's
 * RectTransform is cached in Awake, so layout needs Awake to have run.
 */
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;

namespace CYDAVIK.MasteryReadingHub.Components.DailyMeter
{
    [ExecuteInEditMode]
    public class DailyMeter : MonoBehaviour
    {
        /// <summary>
        /// Maps progress from 0 to 1 to the rainbow overlay's alpha; with the default linear curve,
        /// 50% progress gives alpha 0.5.
        /// </summary>
        [UnityEngine.SerializeField]
        private AnimationCurve _rainbowRamp = AnimationCurve.Linear(0, 0.0f, 1, 1.0f);

        public float EdgeGlowStrength
        {
            set
            {
                _bubbleEdgeGlow.CanvasAlpha = value;
            }
        }

        private static readonly int DoGlowBurst = Animator.StringToHash("DoGlowBurst");
        /// <summary>
        /// Bounds on the animation length: a fill across the whole 0–100 range takes the maximum,
        /// and tiny fills take close to the minimum.
        /// </summary>
        private const float _minFillTime = 1.0f; //second
        private const float _maxFillTime = 3.0f; //second
        /// <summary>
        /// Share of each background end cap's width added to the bar's maximum width; 0.5 puts the
        /// bar's ends at the caps' midpoints.
        /// </summary>
        [SerializeField]
        private float _capsuleBarHorizontalInsetPercent = 0.5f;
        [Header("Capsule Bar Fill")]
        [UnityEngine.SerializeField]
        private DailyMeterFixedAspectEndCaps _progressBubble;
        [SerializeField]
        private DailyMeterPanelFixedAspectEndCaps _rainbowBubble;

        [SerializeField]
        private RectTransform _barSizer;

        [Header("Edge Glow")]
        [UnityEngine.SerializeField]
        private DailyMeterPanelFixedAspectEndCaps _bubbleEdgeGlow;
        [SerializeField]
        private RectTransform _barScaler;

        [Header("Capsule Background")]
        [SerializeField]
        private RectTransform _backgroundEndCapLf;
        [SerializeField]
        private RectTransform _backgroundEndCapRt;
        [SerializeField]
        private RectTransform _backgroundCenterFill;


        [Header("Capsule Bar Basic Sizing")]
        [SerializeField]
        private RectTransform _barRoot;

        [Header("Top Shine Sizing")]
        [SerializeField]
        private RectTransform _topShineRoot;

        private RectTransform rainbowBubbleRectTransform;

        private void Awake()
        {
            rainbowBubbleRectTransform = _rainbowBubble.GetComponent<RectTransform>();
        }

        private void Start()
        {
            // Only the fill component is laid out here; the capsule size, rainbow overlay and
            // shine wait for the first UpdateBar call.
            _progressBubble.UpdateBar();
        }

        public void SetProgressPercent(float previousPercentage)
        {
            // The setter clamps to 0–100 and lays out the fill before the surrounding capsule is
            // updated.
            _progressBubble.ProgressPercent = previousPercentage;
            UpdateBar();
        }

        public async UniTask UpdateProgressAsync(float currentPercentage, CancellationToken cancellationToken = default)
        {
            // Cancellation, whether checked in the loop or raised while awaiting the next frame,
            // ends the animation quietly and leaves the fill wherever it had reached.
            try
            {
                float percentDelta = currentPercentage - _progressBubble.ProgressPercent;
                // Duration grows with distance: going from 20% to 70% gives a delta of 50, a
                // fillTime of 2 s and a fillRate of 25 per second. Mathf.Lerp clamps its factor,
                // so a zero or negative delta gives 1 s.
                float fillTime = Mathf.Lerp(_minFillTime, _maxFillTime, percentDelta / 100.0f);
                float fillRate = percentDelta / fillTime;

                // Nothing runs when the target is at or below the current value; the last frame
                // can step past the target, limited only by the 0–100 clamp.
                while (_progressBubble.ProgressPercent < currentPercentage)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    _progressBubble.ProgressPercent += fillRate * Time.deltaTime;
                    UpdateBar();
                    await UniTask.NextFrame(cancellationToken);
                }
            }
            catch (System.OperationCanceledException)
            {
                //Cancelled
            }
        }

        private void UpdateBar()
        {
            CapsuleBar();
            // Must follow CapsuleBar, which sets the bar root width that the shine copies.
            TopShine();
        }

        private void TopShine()
        {
            _topShineRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _barRoot.rect.width);
        }

        private void CapsuleBar()
        {
            // With a 200-wide center and 40-wide caps at the default 0.5 inset, the bar may span
            // 200 + 20 + 20 = 240.
            float progressBarMaxWidth = _backgroundCenterFill.rect.width
                                        + _capsuleBarHorizontalInsetPercent * _backgroundEndCapLf.rect.width
                                        + _capsuleBarHorizontalInsetPercent * _backgroundEndCapRt.rect.width;

            _barRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, progressBarMaxWidth);
            // The overlay is made 2 units larger than the bar sizer on each axis and placed on it
            // in world space.
            _rainbowBubble.Width = _barSizer.rect.width + 2.0f;
            _rainbowBubble.Height = _barSizer.rect.height + 2.0f;

            rainbowBubbleRectTransform.SetPositionAndRotation(_barSizer.position, _barSizer.rotation);
            _rainbowBubble.CanvasAlpha = _rainbowRamp.Evaluate(_progressBubble.ProgressPercent / 100.0f);
        }
    }
}
