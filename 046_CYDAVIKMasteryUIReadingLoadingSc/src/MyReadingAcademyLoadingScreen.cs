/*
 * A Unity loading screen that slides a panel into view, cycles trailing dots on its text and fills
 * a slider from reported progress. Show cancels any earlier dot loop, stores a new token source in
 * a shared field, starts the loop and waits for the slide-in. Hide cancels that stored source and
 * slides the panel away, so it expects Show to have run first.
 */
using System;
using System.Threading;
using CYDAVIK.ApplicationStateLoader.Loading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.MasteryUIReading.LoadingScreen
{
    public class MyReadingAcademyLoadingScreen : CYDAVIK.ApplicationStateLoader.Loading.LoadingScreen
    {
        [SerializeField]
        private Transform _loadingParent;
        [SerializeField]
        private Slider _progressBar;
        [SerializeField]
        private TextMeshProUGUI _loadingText;
        [SerializeField]
        private RectTransform _backgroundImageRectTransform;

        private CancellationTokenSource _loadingTextCancellationTokenSource;
        
        private const float _loadingEllipsesDelay = .25f;
        private const float _loadingScreenShowDuration = 1f;
        private const float _loadingScreenDismissalDuration = .75f;

        public override async UniTask Show()
        {
            _loadingTextCancellationTokenSource?.Cancel();
            // Linking to the destroy token also stops the dot loop if this object is destroyed
            // mid-load.
            _loadingTextCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.GetCancellationTokenOnDestroy());
            // Not awaited, so the dots animate while the panel slides in.
            AnimateLoadingTextEllipses()
                .AttachExternalCancellation(_loadingTextCancellationTokenSource.Token);

            // The panel starts at a Y equal to the background height, then tweens its local Y to
            // 0.
            _loadingParent.position = new Vector3(
                _loadingParent.position.x,
                _backgroundImageRectTransform.sizeDelta.y,
                _loadingParent.position.z
            );
            
            _loadingParent.DOLocalMoveY(0, _loadingScreenShowDuration)
                .SetEase(Ease.OutBack);

            // Waits the same duration as the tween instead of awaiting the tween.
            await UniTask.Delay(TimeSpan.FromSeconds(_loadingScreenShowDuration));
        }

        public override async UniTask Hide()
        {
            _loadingTextCancellationTokenSource.Cancel();
            _loadingTextCancellationTokenSource = null;

            _loadingParent.DOLocalMoveY(_backgroundImageRectTransform.sizeDelta.y / 2, _loadingScreenDismissalDuration)
                .SetEase(Ease.InBack);
            
            await UniTask.Delay(TimeSpan.FromSeconds(_loadingScreenDismissalDuration));
        }

        public override void Report(float value)
        {
            // Out-of-range progress is pinned: 1.4 becomes 1 and -0.2 becomes 0.
            _progressBar.value = Mathf.Clamp01(value);
        }

        /// <summary>
        /// Every 0.25 s adds one dot, and i counts dots added; after three, the next tick removes
        /// them.
        /// </summary>
        private async UniTask AnimateLoadingTextEllipses()
        {
            var maxEllipsesCount = 3;
            var token = _loadingTextCancellationTokenSource.Token;
            var i = 0;

            while(true)
            {
                var ellipsesDelayTask = UniTask.Delay(TimeSpan.FromSeconds(_loadingEllipsesDelay), cancellationToken: token);
                // On cancellation, strips the i added dots so the text returns to its base before
                // exiting.
                if(await ellipsesDelayTask.SuppressCancellationThrow())
                {
                    if(_loadingText != null)
                        _loadingText.text = _loadingText.text.Substring(0, _loadingText.text.Length - i);
                    return;
                }

                if(i == maxEllipsesCount)
                {
                    _loadingText.text = _loadingText.text.Substring(0, _loadingText.text.Length - i);
                    i = 0;
                    continue;
                }

                _loadingText.text += ".";
                i++;
            }
        }
    }
}
