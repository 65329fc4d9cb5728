/*
 * Loads one asset of type T by key and optional labels through the injected AddressableLoader when
 * the component starts, then hands it to the subclass's LoadAddressable. The load is
 * non-persistent, so ReleaseNonPersistentAssets on the loader frees it.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using Addressable = UnityEngine.AddressableAssets.Addressables;

namespace CYDAVIK.AddressableLoadingFramework.Components
{
    /// <typeparam name="T">Asset Type. E.g. GameObject, Sprite, AudioClip</typeparam>
    [System.Obsolete("To Be Removed. Use Mono/Resolvers/AddressableAssetResolver.cs")]
    public abstract class AddressableResolver<T> : BaseAddressableResolver
    {
        [Zenject.Inject] protected AddressableLoader loader;
        [SerializeField] protected string assetKey;
        [SerializeField] protected List<string> labels;

        public abstract UniTask LoadAddressable(T asset);

        protected virtual async void Start()
        {
            await LoadAddressableInternal();
        }

        public override async UniTask LoadAddressableInternal()
        {
            // Null or empty labels load by key directly; otherwise the first label-filtered
            // location whose PrimaryKey equals assetKey is loaded.
            var asset = await loader.LoadAssetAsync<T>(assetKey, labels);
            await LoadAddressable(asset);
        }
    }
}
