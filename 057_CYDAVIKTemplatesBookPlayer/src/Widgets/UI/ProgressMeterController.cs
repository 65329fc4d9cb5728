/*
 * Shows progress as a bar whose fill width grows with each completed step, and fades the whole
 * meter in and out through its CanvasGroup. Init must run first: it caches the CanvasGroup, takes
 * the mask width as the full-bar width, empties the fill and hides the meter. Each UpdateProgress
 * adds one step, animates the fill toward completed/max of that width, and fades out after a
 * pause. Pressing the meter cancels a pending hide and shows it; releasing schedules a new hide.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer.Widgets.UI
{
    public class ProgressMeterController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private RectTransform _progressMeter;
        [SerializeField]
        private RectTransform _mask;
        [SerializeField]
        private RectTransform _fill;
        [SerializeField]
        private Image _raycast;

        /// <summary>
        /// Fill width at full progress, read from the mask's width in Init.
        /// </summary>
        private float _endPixelCount;
        
        /// <summary>
        /// Starts at 1 so the division in UpdateProgress has a nonzero divisor if SetMaxSteps was
        /// never called.
        /// </summary>
        private int _maxSteps = 1;
        private CanvasGroup _canvasGroup;
        private int _completedSteps;
        /// <summary>
        /// False until the first UpdateProgress, which uses the slide-in entrance instead of a
        /// plain fade.
        /// </summary>
        private bool _firstShowing;
        /// <summary>
        /// The running animation. It is killed and replaced on each update, so only one runs at a
        /// time.
        /// </summary>
        private Sequence _sequence;
        /// <summary>
        /// A press cancels this to stop a scheduled hide. A cancelled source stays cancelled, so
        /// each release creates a fresh one.
        /// </summary>
        private CancellationTokenSource _hideCancellationToken;
        
        public void Init()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0f;
            _endPixelCount = _mask.sizeDelta.x;
            _fill.sizeDelta = new Vector2(0, _fill.sizeDelta.y);
            _hideCancellationToken = new CancellationTokenSource();
            Hide(delay: 0f, fadeTime: 0f);
        }

        public void SetMaxSteps(int maxStepCount)
        {
            _maxSteps = maxStepCount;
        }

        public async UniTask UpdateProgress()
        {
            _canvasGroup.interactable = true;
            _raycast.raycastTarget = true;

            _completedSteps++;
            // Example: with 10 max steps, a 600-wide mask and 3 completed steps, the fill targets
            // 3 / 10 * 600 = 180. Steps beyond the maximum give a target wider than the mask.
            var outputX = (float) _completedSteps / _maxSteps * _endPixelCount;

            // After the kill the fill stays where the old tween left it, and the new count-up
            // starts from that current width.
            _sequence?.Kill();
            _sequence = DOTween.Sequence();

            // The first update sets alpha to 1 at once. From(true) makes 150 a relative offset, so
            // the meter starts 150 units off its resting Y and tweens back. The fill then counts
            // up and the meter fades after a 3 s delay. Later updates fade in instead of sliding.
            if (!_firstShowing)
            {
                _firstShowing = true;
                _canvasGroup.alpha = 1;
                
                //Move up into place
                _sequence.Append(_progressMeter.DOMoveY(150, 1f).From(true).SetEase(Ease.InOutBack));
                
                //Count up to where progress will show
                _sequence.Append(DOTween.To(x => _fill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, x), 
                    _fill.rect.width, outputX, 1f).SetEase(Ease.OutQuart));
                //Wait 3 seconds
                _sequence.Append(_canvasGroup.DOFade(0, 0.5f).SetDelay(3f));
            }
            else
            {
                //Show
                _sequence.Append(_canvasGroup.DOFade(1f, 0.5f));
                
                //Count up to where progress will show
                _sequence.Append(DOTween.To(x => _fill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, x), 
                    _fill.rect.width, outputX, 1f).SetEase(Ease.OutQuart));
                //Wait 3 seconds
                _sequence.Append(_canvasGroup.DOFade(0, 0.5f).SetDelay(3f));
            }

            // Completes only after the delayed fade-out: 1 + 1 + 3 + 0.5 = 5.5 s on the first
            // call, and 0.5 + 1 + 3 + 0.5 = 5 s on later ones.
            await _sequence.AsyncWaitForCompletion();
        }


        #region OnClick
        public void OnPointerDown(PointerEventData eventData)
        {
            ShowProgressBar();
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            // A new source is needed because the press cancelled the old one, which would
            // otherwise make this hide skip its fade straight away.
            _hideCancellationToken = new CancellationTokenSource();
            Hide(delay: 3f, fadeTime: 0.5f);
        }
        #endregion


        public void Enable()
        {
            _raycast.raycastTarget = true;
            _canvasGroup.interactable = true;
        }
        
        public void Disable()
        {
            _raycast.raycastTarget = false;
            _canvasGroup.interactable = false;
        }

        /// <summary>
        /// async void, so callers cannot await it. A delay of 3 waits 3000 ms, and cancelling
        /// _hideCancellationToken during the wait means no fade happens.
        /// </summary>
        public async void Hide(float delay = 0f, float fadeTime = 0.5f)
        {
            // SuppressCancellationThrow turns cancellation into a normal return, and the check
            // below then decides whether to fade.
            await UniTask.Delay((int)(1000f * delay), false, PlayerLoopTiming.Update, _hideCancellationToken.Token).SuppressCancellationThrow();

            if (!_hideCancellationToken.Token.IsCancellationRequested)
            {
                _canvasGroup.DOFade(0, fadeTime);   
            }
        }
        
        private void ShowProgressBar()
        {
            // Stops only a hide that is still waiting out its delay; fades already running are not
            // touched.
            _hideCancellationToken?.Cancel();
            _canvasGroup.DOFade(1, 0.5f);
        }
    }    
}
