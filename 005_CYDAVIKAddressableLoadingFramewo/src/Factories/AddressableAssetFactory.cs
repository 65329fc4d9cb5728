/*
 * Loads assets by key for one resolver, using a label-filtered set of resource locations that is
 * fetched once and cached. PreloadResourceLocations fills the cache through the
 * IAddressableLoader; Load refills it while it is empty, then loads the location whose PrimaryKey
 * matches the key. Both methods catch and log exceptions, so callers receive default instead of an
 * exception. Dispose only drops references.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace CYDAVIK.AddressableLoadingFramework.Factories
{
    public sealed class AddressableAssetFactory : System.IDisposable
    {
        private IAddressableLoader _addressableLoader;
        private List<string> _labels;
        private readonly Addressables.MergeMode _mergeMode;

        /// <summary>
        /// Remains null or empty until a preload succeeds; a preload that throws leaves the
        /// previous value untouched.
        /// </summary>
        private IList<IResourceLocation> _resourceLocations;

        public AddressableAssetFactory(IAddressableLoader addressableLoader, List<string> labels, Addressables.MergeMode mergeMode)
        {
            _addressableLoader = addressableLoader;
            // The list is copied, so later edits to the caller's list and the Clear in Dispose
            // never affect each other.
            _labels = labels != null ? new List<string>(labels) : null;
            _mergeMode = mergeMode;
        }

        public async UniTask PreloadResourceLocations<TAssetType>()
        {
            try
            {
                var preLoad = await _addressableLoader.GetResourceLocations<TAssetType>(_labels, _mergeMode);
                _resourceLocations = preLoad;
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Failed to GetResourceLocations");
                Debug.LogException(e);
            }
        }

        public async UniTask<TAssetType> Load<TAssetType>(string addressableKey)
        {
            try
            {
                // The preload is retried on every Load while the cache is empty, so a load can
                // still succeed after an earlier preload failed.
                if (_resourceLocations == null || _resourceLocations.Count <= 0)
                {
                    await PreloadResourceLocations<TAssetType>();
                }

                if (_resourceLocations != null && _resourceLocations.Count > 0)
                {
                    // First throws when no cached location has this PrimaryKey; the catch below
                    // logs that and returns default.
                    return await _addressableLoader.LoadAssetAsync<TAssetType>(_resourceLocations.First(x => x.PrimaryKey == addressableKey));
                }

                Debug.LogWarning($"Failed to GetResourceLocations for Asset: {addressableKey}");
                return default;
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"Failed to load Asset: {addressableKey}");
                Debug.LogException(e);
            }

            return default;
        }

        /// <summary>
        /// Releases no assets; those stay with the loader. Clear empties only this factory's own
        /// copy of the labels.
        /// </summary>
        public void Dispose()
        {
            _addressableLoader = null;
            _labels.Clear();
            _labels = null;
        }
    }
}
