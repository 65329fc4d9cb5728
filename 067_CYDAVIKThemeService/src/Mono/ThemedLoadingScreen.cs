/*
 * Abstract loading screen that loads one themed asset through LoadAsset, using an addressable key
 * and labels, and leaves Show, Hide and Report to subclasses. Zenject injection builds its
 * ThemedAssetLoader and starts preloading locations without waiting. The required ZenAutoInjecter
 * component lets that injection happen for the screen.
 */
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.ThemeService.Internal;
using UnityEngine;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.ThemeService.Mono
{
    [RequireComponent(typeof(ZenAutoInjecter))]
    public abstract class ThemedLoadingScreen<TAssetType> : LoadingScreen
    {
        [SerializeField] protected string _addressableKey;

        [SerializeField] protected Addressables.MergeMode _mergeMode;

        [SerializeField] private List<string> _labels;

        private ThemeService _themeService;

        private ThemedAssetLoader _themedAssetLoader;

        private TAssetType _inMemoryThemedAsset;

        [Inject]
        private void ConfigureThemeService(ThemeService themeService)
        {
            _themeService = themeService;

            // The loader copies the labels list, so disposing it leaves this list intact.
            _themedAssetLoader = new ThemedAssetLoader(_themeService, _labels, _mergeMode);

            // Preloading is not awaited, so LoadAsset may run first, in which case the loader
            // fetches the locations itself.
            LocateResources();

            return;

            async void LocateResources()
            {
                await _themedAssetLoader.PreloadResourceLocations<TAssetType>();
            }
        }

        public abstract override UniTask Show();

        public abstract override UniTask Hide();

        public abstract override void Report(float value);

        protected async UniTask<TAssetType> LoadAsset()
        {
            // A successful load is kept for later calls. A null result is not cached, so the next
            // call loads again.
            if (_inMemoryThemedAsset != null)
                return _inMemoryThemedAsset;

            var loadedObject = await _themedAssetLoader.Load<TAssetType>(_addressableKey);

            _inMemoryThemedAsset = loadedObject;

            return _inMemoryThemedAsset;
        }

        protected virtual void OnDestroy()
        {
            // The loader clears only its own copy of the labels when disposed.
            _themedAssetLoader?.Dispose();

            _themedAssetLoader = null;

            _inMemoryThemedAsset = default;

            _themeService = null;
        }
    }
}
