/*
 * Loads theme-specific assets for one component in two steps. It first asks ThemeService for the
 * resource locations that match its labels and the active theme, and caches that list. It then
 * picks the location whose primary key equals the requested key. Preloading can run early, and
 * Load repeats it while the cache is still null or empty, so a failed preload is retried, for
 * example one that ran before a theme was set. Failures are logged rather than thrown, and the
 * caller gets default instead.
 */
using CYDAVIK.ThemeService.Mono;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace CYDAVIK.ThemeService.Internal
{
    internal sealed class ThemedAssetLoader : IDisposable
    {
        private ThemeService _themeService;

        private List<string> _labels;

        private readonly Addressables.MergeMode _mergeMode;

        private IList<IResourceLocation> _resourceLocations;

        internal ThemedAssetLoader(ThemeService themeService, List<string> labels, Addressables.MergeMode mergeMode)
        {
            _themeService = themeService;

            // Copying the list keeps later changes to the caller's list from reaching this loader.
            _labels = labels != null ? new List<string>(labels) : null;

            _mergeMode = mergeMode;
        }

        internal async UniTask PreloadResourceLocations<TAssetType>()
        {
            try
            {
                var resourceLocations = await _themeService
                    .GetResourceLocations<TAssetType>(_labels, _mergeMode);

                // This assignment is skipped on failure, so an earlier cached list survives.
                _resourceLocations = resourceLocations;
            }
            catch (Exception exception)
            {
                Debug.LogWarning("Failed to GetResourceLocations");
                Debug.LogException(exception);
            }
        }

        internal async UniTask<TAssetType> Load<TAssetType>(string addressableKey)
        {
            try
            {
                if (_resourceLocations == null || _resourceLocations.Count <= 0)
                {
                    await PreloadResourceLocations<TAssetType>();
                }

                if (_resourceLocations != null && _resourceLocations.Count > 0)
                {
                    // First throws when no location has the key, and the catch below turns that
                    // into a logged warning and a default result.
                    return await _themeService.LoadAssetAsync<TAssetType>(
                        _resourceLocations.First(x => x.PrimaryKey == addressableKey));
                }

                Debug.LogWarning("Failed to GetResourceLocations for Themed Asset: " + addressableKey);

                return default;
            }
            catch (Exception exception)
            {
                Debug.LogWarning("Failed to load Themed Asset: " + addressableKey);
                Debug.LogException(exception);

                return default;
            }
        }

        public void Dispose()
        {
            _themeService = null;

            // This empties only this loader's own copy of the labels.
            _labels.Clear();
            _labels = null;
        }
    }
}
