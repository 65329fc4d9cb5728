/*
 * Loading screen that loads a themed prefab on first show and places it under a background anchor
 * in place of a default screen. It then fades a canvas group in or out. Show and Hide both go
 * through FadeTo, which lerps the canvas alpha frame by frame, and Report writes progress as text.
 * Zenject must inject the factory before Show can create the prefab.
 */
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.ThemeService.Mono;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.Template.PlaceAnswer
{
    public sealed class StandardThemedLoadingScreen : ThemedLoadingScreen<GameObject>
    {
        private GameObjectFactory _gameObjectFactory;

        [SerializeField] private float _fadeTime = 2.0f;

        [SerializeField] private Text _progressTextComponent;

        [SerializeField] private CanvasGroup _canvasGroupComponent;

        [SerializeField] private Transform _backgroundAnchor;

        [SerializeField] private GameObject _defaultScreen;

        private GameObject _instancedThemedAsset;

        [Inject]
        private void SetFactory(GameObjectFactory gameObjectFactory)
        {
            _gameObjectFactory = gameObjectFactory;
        }

        public override async UniTask Show()
        {
            // The prefab is created only once. If loading returns null, the default screen stays
            // visible and the next Show tries again.
            if (_instancedThemedAsset == null)
            {
                var obj = await LoadAsset();

                if (obj != null)
                {
                    _instancedThemedAsset = _gameObjectFactory.Create(obj);
                    _instancedThemedAsset.transform.SetParent(_backgroundAnchor, false);

                    _instancedThemedAsset.transform.localPosition = Vector3.zero;
                    _instancedThemedAsset.transform.localRotation = Quaternion.identity;

                    _defaultScreen.SetActive(false);
                }
            }

            // Resetting alpha makes each Show fade in from fully transparent, while Hide fades
            // from whatever alpha is current.
            _canvasGroupComponent.alpha = 0.0f;

            await FadeTo(1.0f, _fadeTime);
        }

        public override async UniTask Hide() => await FadeTo(0.0f, _fadeTime);

        public override void Report(float value)
        {
            if (_progressTextComponent == null) return;

            // Value is a fraction from 0 to 1, so 0.5 shows "Loading: 50%".
            _progressTextComponent.text = $"Loading: {value * 100}%";
        }

        private async UniTask FadeTo(float targetAlpha, float time)
        {
            var startingAlpha = _canvasGroupComponent.alpha;

            var startTime = 0.0f;

            // Progress runs from 0 to 1 over time seconds, so a fade time of 2 takes about two
            // seconds; once the loop ends, alpha is set to the target exactly.
            while (startTime < 1.0f)
            {
                var value = Mathf.Lerp(startingAlpha, targetAlpha, startTime);

                _canvasGroupComponent.alpha = value;

                await UniTask.WaitForEndOfFrame();

                // With a fade time of 2 and frames of about 0.0167 s at 60 fps, progress grows by
                // about 0.0083 per frame, so the loop runs about 120 frames.
                startTime += Time.deltaTime / time;
            }

            _canvasGroupComponent.alpha = targetAlpha;
        }

        private void OnDestroy()
        {
            _gameObjectFactory = null;
        }
    }
}
