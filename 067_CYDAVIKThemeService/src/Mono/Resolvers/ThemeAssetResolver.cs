/*
 * Generic component that loads one addressable asset of type TAssetType for the active theme and
 * hands it to a subclass through AssetLoaded. On injection it builds a ThemedAssetLoader from its
 * serialized labels and merge mode and starts preloading locations. ActivateLoading later loads by
 * the addressable key, which SetAddressableKey can change at runtime. Errors from loading and
 * errors from AssetLoaded are caught and logged separately.
 */
using CYDAVIK.ThemeService.Internal;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.ThemeService.Mono.Resolvers
{
    public abstract class ThemeAssetResolver<TAssetType> : BaseResolver
    {
        [SerializeField] protected string _addressableKey;

        [SerializeField] protected Addressables.MergeMode _mergeMode;

        [SerializeField] private List<string> _labels;

        private ThemeService _themeService;

        private ThemedAssetLoader _themedAssetLoader;

        protected abstract UniTask AssetLoaded(TAssetType asset);

        [Inject]
        private void ConfigureThemeService(ThemeService themeService)
        {
            _themeService = themeService;

            // Re-injection disposes the previous loader before building a new one; the loader
            // keeps its own copy of the labels.
            _themedAssetLoader?.Dispose();

            _themedAssetLoader = new ThemedAssetLoader(_themeService, _labels, _mergeMode);

            // Preloading starts here but is not awaited. If it has not finished or has failed, the
            // loader fetches the locations again on load.
            LocateResources();

            return;

            async void LocateResources()
            {
                await _themedAssetLoader.PreloadResourceLocations<TAssetType>();
            }
        }

        public void SetAddressableKey(string key) => _addressableKey = key;

        protected override async UniTask ActivateLoading()
        {
            if (string.IsNullOrWhiteSpace(_addressableKey))
            {
                Debug.LogWarning("Unable to Load Asset, addressableKey missing: " + name);

                return;
            }

            // AssetLoaded still runs when loading fails, so a subclass then receives default,
            // which is null for reference types.
            TAssetType loadedObject = default;

            try
            {
                loadedObject = await _themedAssetLoader.Load<TAssetType>(_addressableKey);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }

            try
            {
                await AssetLoaded(loadedObject);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected virtual void OnDestroy()
        {
            _themedAssetLoader?.Dispose();

            _themeService = null;
        }
    }
}
