/*
 * Shows the loading screen at once by setting the CanvasGroup alpha to 1, and hides it by fading
 * the alpha to 0 over about two seconds, one step per frame. Report writes the progress fraction
 * as a percentage into an optional Text.
 */
using CYDAVIK.ApplicationStateLoader.Loading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.MasteryLogin.UI
{
    internal class LoginLoadingScreen : LoadingScreen
    {
        [SerializeField]
        private CanvasGroup _canvasGroupComponent;
        [SerializeField]
        private Text _progressTextComponent;

        public override UniTask Show()
        {
            _canvasGroupComponent.alpha = 1;
            return UniTask.CompletedTask;
        }

        public override async UniTask Hide()
        {
            // The returned task completes only after the fade ends, so callers that await Hide
            // wait the whole two seconds.
            await FadeTo(0, 2f);
        }

        public override void Report(float value)
        {
            if(_progressTextComponent == null)
            {
                return;
            }

            // The fraction is scaled but not rounded: 0.5 shows "Loading: 50%", and 0.123 shows
            // roughly 12.3 with whatever float digits the formatting produces.
            _progressTextComponent.text = $"Loading: {value * 100f}%";
        }

        private async UniTask FadeTo(float targetAlpha, float time)
        {
            // The fade starts from the current alpha, so fading from a partly visible state still
            // reaches the target in the given time.
            var startingAlpha = _canvasGroupComponent.alpha;
            var t = 0f;
            // The loop ends once t reaches 1, and alpha is then set to the target exactly; with
            // time 2 at 60 fps t grows about 0.0083 per frame.
            while(t < 1)
            {
                var newAlpha = Mathf.Lerp(startingAlpha, targetAlpha, t);
                _canvasGroupComponent.alpha = newAlpha;
                await UniTask.WaitForEndOfFrame();
                t += Time.deltaTime / time;
            }
            _canvasGroupComponent.alpha = targetAlpha;
        }
    }
}
