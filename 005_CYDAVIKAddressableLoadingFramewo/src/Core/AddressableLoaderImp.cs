using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace CYDAVIK.AddressableLoadingFramework.Core
{
    /// <summary>
    /// Records Addressables handles so that non-persistent loads can be released together.
    /// </summary>
    internal class AddressableLoaderImp : IDisposable
    {
        private List<AsyncOperationHandle> _handles = new List<AsyncOperationHandle>();

        /// <summary>
        /// Loads an Addressable asset from the given addressable key.
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="addressableKey">Addressable key w/o filters</param>
        /// <param name="labels">Optional: Apply filter class Addressable labels</param>
        /// <param name="mergeMode">Optional: Union, Intersection</param>
        /// <param name="shouldPersist">True: Do not release handle. Requires manual disposal of loaded asset</param>
        internal async UniTask<T> LoadAssetAsync<T>(string addressableKey, List<string> labels = null, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection, bool shouldPersist = false)
        {
            // With no labels, the key goes straight to Addressables. With labels, the asset must
            // also be among the filtered locations.
            if (labels == null || labels.Count == 0)
            {
                var addressableOperationHandle = Addressables.LoadAssetAsync<T>(addressableKey);
                // Persistent handles are never recorded, so only the caller can release them.
                if (!shouldPersist) { _handles.Add(addressableOperationHandle); }
                return await addressableOperationHandle.Task;
            }

            var resourceLocations = await GetResourceLocations<T>(labels, mergeMode);
            // First throws InvalidOperationException when no filtered location has this key.
            return await LoadAssetAsync<T>(resourceLocations.First(x => x.PrimaryKey == addressableKey), shouldPersist);
        }

        /// <summary>
        /// Loads an Addressable asset from the given resource location.
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="location">Resource Location</param>
        /// <param name="shouldPersist">True: Do not release handle. Requires manual disposal of loaded asset</param>
        internal async UniTask<T> LoadAssetAsync<T>(IResourceLocation location, bool shouldPersist = false)
        {
            // Checked before any handle is created, so a null location never adds an entry to
            // _handles.
            if (location == null) { throw new Exception("Resource location is null"); }

            var addressableOperationHandle = Addressables.LoadAssetAsync<T>(location);
            if (!shouldPersist) { _handles.Add(addressableOperationHandle); }

            return await addressableOperationHandle.Task;
        }

        /// <summary>
        /// Loads a collection of IResourceLocation based on given labels
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="labels">Addressable label(s)</param>
        /// <param name="mergeMode">Union, Intersection</param>
        /// <returns>IResourceLocation Collection</returns>
        internal async UniTask<IList<IResourceLocation>> GetResourceLocations<T>(List<string> labels, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            if (labels == null)
            {
                // null becomes an empty key list, so the Addressables call still gets a
                // collection.
                labels = new List<string>();
            }

            var locationsHandler = Addressables.LoadResourceLocationsAsync(labels, mergeMode, typeof(T));
            // Location lookups are always tracked, even when the assets they lead to are
            // persisted.
            _handles.Add(locationsHandler);
            return await locationsHandler.Task;
        }

        /// <summary>
        /// Loads a collection of IResourceLocation based on given labels
        /// </summary>
        /// <param name="labels">Addressable label(s)</param>
        /// <param name="mergeMode">Union, Intersection</param>
        /// <returns>IResourceLocation Collection</returns>
        internal async UniTask<IList<IResourceLocation>> GetResourceLocations(List<string> labels, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            if (labels == null)
            {
                labels = new List<string>();
            }

            var locationsHandler = Addressables.LoadResourceLocationsAsync(labels, mergeMode, null);
            _handles.Add(locationsHandler);
            return await locationsHandler.Task;
        }

        internal void ReleaseNonPersistentAssets()
        {
            foreach (var handle in _handles)
            {
                // IsValid skips handles already released elsewhere, which would make Release
                // throw.
                if (handle.IsValid())
                {
                    Addressables.Release(handle);
                }
            }
            _handles.Clear();

            // Runs after the handles are released, so the assets they held can now be unloaded.
            Resources.UnloadUnusedAssets();
        }

        public void Dispose()
        {
            ReleaseNonPersistentAssets();
        }
    }
}
