/*
 * Wraps an AddressableLoader so that every lookup is limited to the active theme. The theme
 * identifier is added as one more label before resource locations are requested, and loads by key
 * then pick the location whose primary key matches. ConfigureTheme must run before any load or
 * lookup, because each of those throws ThemeServiceException while the identifier is null, empty
 * or whitespace, and ClearTheme returns the service to that state. The key-based overloads repeat
 * the lookup on every call, while the location-based ones skip it.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.ThemeService.Exceptions;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;
using Object = UnityEngine.Object;

namespace CYDAVIK.ThemeService
{
    public sealed class ThemeService : IAddressableLoader
    {
        private const string _missingThemeIdentifierError = "Theme Identifier is Null or WhiteSpace";

        private AddressableLoader _addressableLoader;

        private string _activeThemeIdentifier;

        public ThemeService(AddressableLoader addressableLoader)
        {
            _addressableLoader = addressableLoader;
        }

        ~ThemeService()
        {
            _addressableLoader = null;
        }

        public void ConfigureTheme(string themeIdentifier) => _activeThemeIdentifier = themeIdentifier;

        /// <summary>
        /// An empty identifier fails the whitespace check, so later loads throw until
        /// ConfigureTheme is called again.
        /// </summary>
        public void ClearTheme() => _activeThemeIdentifier = string.Empty;

        public async UniTask<T> LoadAssetAsync<T>(string addressableKey, List<string> labels = null,
            Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            if (string.IsNullOrWhiteSpace(_activeThemeIdentifier))
            {
                throw new ThemeServiceException(_missingThemeIdentifierError);
            }

            var resourceLocations = await GetResourceLocations<T>(labels, mergeMode);

            // Finding no locations gives default instead of an exception, but a list without the
            // key makes First throw InvalidOperationException.
            if (resourceLocations == null || resourceLocations.Count <= 0)
                return default;

            return await _addressableLoader.LoadAssetAsync<T>(
                resourceLocations.First(x => x.PrimaryKey == addressableKey)
            );
        }

        public async UniTask<T> LoadAssetAsync<T>(IResourceLocation location)
        {
            if (string.IsNullOrWhiteSpace(_activeThemeIdentifier))
            {
                throw new ThemeServiceException(_missingThemeIdentifierError);
            }

            return await _addressableLoader.LoadAssetAsync<T>(location);
        }

        /// <summary>
        /// Checks and lookup match the key-based LoadAssetAsync; only the final call differs and
        /// goes to the loader's persisting load.
        /// </summary>
        public async UniTask<T> LoadAssetAsyncAndPersist<T>(string addressableKey, List<string> labels = null,
            Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            if (string.IsNullOrWhiteSpace(_activeThemeIdentifier))
            {
                throw new ThemeServiceException(_missingThemeIdentifierError);
            }

            var resourceLocations = await GetResourceLocations<T>(labels, mergeMode);

            if (resourceLocations == null || resourceLocations.Count <= 0)
                return default;

            return await _addressableLoader.LoadAssetAsyncAndPersist<T>(
                resourceLocations.First(x => x.PrimaryKey == addressableKey)
            );
        }

        public async UniTask<T> LoadAssetAsyncAndPersist<T>(IResourceLocation location)
        {
            if (string.IsNullOrWhiteSpace(_activeThemeIdentifier))
            {
                throw new ThemeServiceException(_missingThemeIdentifierError);
            }

            return await _addressableLoader.LoadAssetAsyncAndPersist<T>(location);
        }

        public async UniTask<IList<IResourceLocation>> GetResourceLocations<T>(List<string> labels,
            Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            if (string.IsNullOrWhiteSpace(_activeThemeIdentifier))
            {
                throw new ThemeServiceException(_missingThemeIdentifierError);
            }

            // Copying keeps the caller's list free of the added theme label. With labels ["UI"],
            // theme "Dark" and Intersection, the request uses ["UI", "Dark"] and matches only
            // assets carrying both labels, while null labels give just ["Dark"].
            var combinedLabels = labels != null ? new List<string>(labels) : new List<string>();

            combinedLabels.Add(_activeThemeIdentifier);

            return await _addressableLoader.GetResourceLocations<T>(combinedLabels, mergeMode);
        }

        public async UniTask<IList<IResourceLocation>> GetResourceLocations(List<string> labels,
            Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            if (string.IsNullOrWhiteSpace(_activeThemeIdentifier))
            {
                throw new ThemeServiceException(_missingThemeIdentifierError);
            }

            // This uses the same label combining as the generic overload, passed to the loader's
            // non-generic lookup.
            var combinedLabels = labels != null ? new List<string>(labels) : new List<string>();

            combinedLabels.Add(_activeThemeIdentifier);

            return await _addressableLoader.GetResourceLocations(combinedLabels, mergeMode);
        }

        public void ReleaseNonPersistentAssets() => _addressableLoader.ReleaseNonPersistentAssets();
    }
}
