using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace CYDAVIK.AddressableLoadingFramework.Loaders
{
    /// <summary>
    /// Loader contract. Plain loads are freed by ReleaseNonPersistentAssets; AndPersist loads must
    /// be released by the caller.
    /// </summary>
    public interface IAddressableLoader
    {
        /// <summary>
        /// Loads an Addressable asset from the given addressable key.
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="addressableKey">Addressable key w/o filters</param>
        /// <param name="labels">Optional: Apply filter class Addressable labels</param>
        /// <param name="mergeMode">Optional: Union, Intersection</param>
        /// <returns>Loaded Addressable Asset</returns>
        UniTask<T> LoadAssetAsync<T>(string addressableKey, List<string> labels = null, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection);

        /// <summary>
        /// Loads an Addressable asset from the given resource location.
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="location">IResourceLocation of Addressable asset</param>
        /// <returns>Loaded Addressable Asset</returns>
        UniTask<T> LoadAssetAsync<T>(IResourceLocation location);

        /// <summary>
        /// Loads an Addressable asset from the given addressable key.
        /// Requires manual release of asset, can be bulk release via 'ReleaseNonPersistentAssets()' as long as not marked persistent
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="addressableKey">Addressable key w/o filters</param>
        /// <param name="labels">Optional: Apply filter class Addressable labels</param>
        /// <param name="mergeMode">Optional: Union, Intersection</param>
        /// <returns>Loaded Addressable Asset</returns>
        UniTask<T> LoadAssetAsyncAndPersist<T>(string addressableKey, List<string> labels = null, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection);

        /// <summary>
        /// Loads an Addressable asset from the given resource location.
        /// Requires manual release of asset, can be bulk release via 'ReleaseNonPersistentAssets()' as long as not marked persistent
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="location">IResourceLocation of Addressable asset</param>
        /// <returns>Loaded Addressable Asset</returns>
        UniTask<T> LoadAssetAsyncAndPersist<T>(IResourceLocation location);

        /// <summary>
        /// Loads a collection of IResourceLocation based on given labels
        /// </summary>
        /// <typeparam name="T">Asset type to load e.g. GameObject, Sprite, etc</typeparam>
        /// <param name="labels">Addressable label(s)</param>
        /// <param name="mergeMode">Union, Intersection</param>
        /// <returns>IResourceLocation Collection</returns>
        UniTask<IList<IResourceLocation>> GetResourceLocations<T>(List<string> labels, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection);

        /// <summary>
        /// Loads a collection of IResourceLocation based on given labels
        /// </summary>
        /// <param name="labels">Addressable label(s)</param>
        /// <param name="mergeMode">Union, Intersection</param>
        /// <returns>IResourceLocation Collection</returns>
        UniTask<IList<IResourceLocation>> GetResourceLocations(List<string> labels, Addressables.MergeMode mergeMode = Addressables.MergeMode.Intersection);

        /// <summary>
        /// Releases all non-persistent assets loaded through the AddressableLoader.
        /// </summary>
        void ReleaseNonPersistentAssets();
    }
}
