/*
 * Loading screen that appears instantly, shows progress as text, and fades out over two seconds
 * when hidden.
 */
using CYDAVIK.ApplicationStateLoader.Loading;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.MasteryHub.UI 
{
    public class DefaultLoadingScreen : LoadingScreen
    {
        [SerializeField] private CanvasGroup _canvasGroupComponent;

        [SerializeField] private Text _progressTextComponent;

        public override async UniTask Show()
        {
            _canvasGroupComponent.alpha = 1;
            await UniTask.CompletedTask;
        }
        
        public override async UniTask Hide()
        {
            // Fades alpha to 0 over 2 seconds of scaled game time.
            await FadeTo(0, 2);
        }

        public override void Report(float value)
        {
            if (_progressTextComponent == null) return;
            // The value is multiplied by 100 without rounding, so 0.5 shows "Loading: 50%".
            _progressTextComponent.text = $"Loading: {value * 100}%";
        }

        /// <summary>
        /// time must be positive: with time 2 and a 0.02 s frame t gains 0.01, so about 100 frames;
        /// a negative time makes t shrink so the loop never ends, and a timeScale of 0 stalls it.
        /// </summary>
        private async UniTask FadeTo(float targetAlpha, float time)
        {
            var startingAlpha = _canvasGroupComponent.alpha;
            var t = 0f;
            
            // Once t reaches 1 the loop ends and the target is assigned exactly.
            while (t < 1)
            {
                var r = Mathf.Lerp(startingAlpha, targetAlpha, t);
                _canvasGroupComponent.alpha = r;
                await UniTask.WaitForEndOfFrame();
                t += Time.deltaTime / time;
            }
            _canvasGroupComponent.alpha = targetAlpha;
        }
    }
}
