using CYDAVIK.AddressableLoadingFramework.Core;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace CYDAVIK.AddressableLoadingFramework.Loaders
{
    /// <summary>
    /// Public face of AddressableLoaderImp. Non-persist loads are tracked and freed by
    /// ReleaseNonPersistentAssets; persist loads are never tracked here.
    /// </summary>
    public class AddressableLoader : IAddressableLoader
    {
        private AddressableLoaderImp _addressableLoaderImp;

        /// <summary>
        /// The finalizer runs on the GC thread, so the release it triggers is posted to the player
        /// loop and calls Unity APIs from the main thread.
        /// </summary>
        ~AddressableLoader()
        {
            var addressableLoaderImp = _addressableLoaderImp;
            if (addressableLoaderImp != null)
            {
                UniTask.Post(() => addressableLoaderImp.Dispose());
            }
        }

        /// <summary>
        /// Internal, so outside code gets an instance only through injection, as the installer
        /// shows.
        /// </summary>
        internal AddressableLoader(AddressableLoaderImp addressableLoaderImp)
        {
            _addressableLoaderImp = addressableLoaderImp;
        }

        /// <summary>
        /// Loads an Addressable asset from the given addressable key.
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="addressableKey">Addressable key w/o filters</param>
        /// <param name="labels">Optional: Apply filter class Addressable labels</param>
        /// <param name="mergeMode">Optional: Union, Intersection</param>
        /// <returns>Loaded Addressable Asset</returns>
        public async UniTask<T> LoadAssetAsync<T>(string addressableKey, List<string> labels = null, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            // false means the handle is recorded and freed by the next bulk release, even while
            // the asset is still in use.
            return await _addressableLoaderImp.LoadAssetAsync<T>(addressableKey, labels, mergeMode, false);
        }

        /// <summary>
        /// Loads an Addressable asset from the given addressable key.
        /// Requires manual release of asset, can be bulk release via 'ReleaseNonPersistentAssets()' as long as not marked persistent
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="addressableKey">Addressable key w/o filters</param>
        /// <param name="labels">Optional: Apply filter class Addressable labels</param>
        /// <param name="mergeMode">Optional: Union, Intersection</param>
        /// <returns>Loaded Addressable Asset</returns>
        public async UniTask<T> LoadAssetAsyncAndPersist<T>(string addressableKey, List<string> labels = null, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            // true means the handle is never recorded, so no call on this class releases the
            // asset.
            return await _addressableLoaderImp.LoadAssetAsync<T>(addressableKey, labels, mergeMode, true);
        }

        /// <summary>
        /// Loads an Addressable asset from the given resource location.
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="location">IResourceLocation of Addressable asset</param>
        /// <returns>Loaded Addressable Asset</returns>
        public async UniTask<T> LoadAssetAsync<T>(IResourceLocation location)
        {
            return await _addressableLoaderImp.LoadAssetAsync<T>(location, false);
        }

        /// <summary>
        /// Loads an Addressable asset from the given resource location.
        /// Requires manual release of asset, can be bulk release via 'ReleaseNonPersistentAssets()' as long as not marked persistent
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="location">IResourceLocation of Addressable asset</param>
        /// <returns>Loaded Addressable Asset</returns>
        public async UniTask<T> LoadAssetAsyncAndPersist<T>(IResourceLocation location)
        {
            return await _addressableLoaderImp.LoadAssetAsync<T>(location, true);
        }

        /// <summary>
        /// Loads a collection of IResourceLocation based on given labels
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="labels">Addressable label(s)</param>
        /// <param name="mergeMode">Union, Intersection</param>
        /// <returns>IResourceLocation Collection</returns>
        public async UniTask<IList<IResourceLocation>> GetResourceLocations<T>(List<string> labels, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            // The locations lookup handle is always tracked, whatever persist setting later loads
            // use.
            return await _addressableLoaderImp.GetResourceLocations<T>(labels, mergeMode);
        }

        /// <summary>
        /// Loads a collection of IResourceLocation based on given labels
        /// </summary>
        /// <param name="labels">Addressable label(s)</param>
        /// <param name="mergeMode">Union, Intersection</param>
        /// <returns>IResourceLocation Collection</returns>
        public async UniTask<IList<IResourceLocation>> GetResourceLocations(List<string> labels, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection)
        {
            return await _addressableLoaderImp.GetResourceLocations(labels, mergeMode);
        }

        /// <summary>
        /// Releases all non-persistent assets loaded through the AddressableLoader.
        /// </summary>
        public void ReleaseNonPersistentAssets()
        {
            // This frees every tracked handle from all callers at once, not only the handles of
            // the caller.
            _addressableLoaderImp.ReleaseNonPersistentAssets();
        }
    }
}
