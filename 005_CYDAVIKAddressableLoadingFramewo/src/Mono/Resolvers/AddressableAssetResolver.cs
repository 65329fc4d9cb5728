/*
 * Resolvers load one asset by key through an AddressableAssetFactory and pass it to the subclass's
 * AssetLoaded. Zenject injects the default AddressableLoader into SetDefaultLoader, which
 * configures the factory unless Configure already ran. Configure replaces the factory with one
 * built from the serialized labels and merge mode, then preloads locations. Loading starts from
 * Start when _loadOnStart is set, or through BaseResolver.LoadAsset. The three subclasses assign
 * the asset to an AudioSource, spawn it under a parent, or set an Image sprite.
 */
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using Addressable = UnityEngine.AddressableAssets.Addressables;

namespace CYDAVIK.AddressableLoadingFramework.Mono.Resolvers
{
    public abstract class AddressableAssetResolver<TAssetType> : BaseResolver
    {
        /// <summary>
        /// Must equal the PrimaryKey of one of the locations that match _labels and _mergeMode.
        /// </summary>
        [SerializeField] protected string _addressableKey;
        [SerializeField] protected Addressable.MergeMode _mergeMode;
        [SerializeField] private List<string> _labels;
        [SerializeField] private bool _loadOnStart;

        private AddressableAssetFactory _assetFactory;

        protected abstract UniTask AssetLoaded(TAssetType asset);

        /// <summary>
        /// Configure assigns _assetFactory before its first await. So if a caller such as
        /// BaseDecorator configured this resolver first, the guard sees a factory and the injected
        /// default loader is ignored.
        /// </summary>
        [Zenject.Inject]
        private async void SetDefaultLoader(AddressableLoader addressableLoader)
        {
            if (_assetFactory != null) { return; }
            await Configure(addressableLoader);
        }

        /// <summary>
        /// If the preload has not finished yet, the factory's Load preloads again while its cache
        /// is still empty.
        /// </summary>
        private async void Start()
        {
            if (!_loadOnStart) { return; }
            await LoadAsset();
        }

        public override async UniTask Configure(IAddressableLoader addressableLoader)
        {
            _assetFactory?.Dispose();
            _assetFactory = null;

            // The factory copies _labels, so later label changes take effect only after another
            // Configure.
            _assetFactory = new AddressableAssetFactory(addressableLoader, _labels, _mergeMode);
            await _assetFactory.PreloadResourceLocations<TAssetType>();
        }

        public override async UniTask Configure(IAddressableLoader addressableLoader, string addressableKey)
        {
            // The key is stored before configuring, so the next ActivateLoading uses it.
            _addressableKey = addressableKey;
            await Configure(addressableLoader);
        }

        protected override async UniTask ActivateLoading()
        {
            if (string.IsNullOrWhiteSpace(_addressableKey))
            {
                Debug.LogError($"Unable to Load Asset, addressableKey missing: {name}");
                return;
            }

            if (_assetFactory == null)
            {
                Debug.LogError($"Unable to Load Asset, Asset Factory is null: {name} | Configure Resolver");
                return;
            }

            TAssetType asset;
            try
            {
                // On missing locations or load failures the factory returns default, so
                // AssetLoaded can receive null.
                asset = await _assetFactory.Load<TAssetType>(_addressableKey);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                return;
            }

            // This call sits outside the try, so exceptions from a subclass, such as a missing
            // component, reach the caller of LoadAsset.
            await AssetLoaded(asset);
        }

        protected virtual void OnDestroy()
        {
            _assetFactory?.Dispose();
        }
    }

    public sealed class AudioClipResolver : AddressableAssetResolver<AudioClip>
    {
        [SerializeField] private AudioSource _audioSourceComponent;

        private void Awake()
        {
            if (_audioSourceComponent != null) { return; }
            // Falls back to an AudioSource on the same object when none is assigned in the
            // inspector.
            _audioSourceComponent = gameObject.GetComponent<AudioSource>();
        }

        protected override UniTask AssetLoaded(AudioClip asset)
        {
            if (_audioSourceComponent == null) { throw new System.NullReferenceException($"{name}: Audio Source Component is Null or Missing"); }

            _audioSourceComponent.clip = asset;
            return UniTask.CompletedTask;
        }
    }

    public sealed class GameObjectResolver : AddressableAssetResolver<GameObject>
    {
        [Zenject.Inject] private Factories.GameObjectFactory _gameObjectFactory;
        [SerializeField] private Transform _parent;

        private void Awake()
        {
            if (_parent != null) { return; }
            // GetComponent<Transform> returns this object's own transform, so instances are
            // spawned as children of the resolver.
            _parent = gameObject.GetComponent<Transform>();
        }

        protected override UniTask AssetLoaded(GameObject asset)
        {
            if (_parent == null) { throw new System.NullReferenceException($"{name}: Transform Component is Null or Missing"); }

            var newSpawnedEntity = _gameObjectFactory.Create(asset, _parent);
            // Resets the local transform, so the instance sits at the parent's origin with unit
            // scale and no rotation, whatever values the prefab stores.
            newSpawnedEntity.transform.localScale = Vector3.one;
            newSpawnedEntity.transform.localRotation = Quaternion.identity;
            newSpawnedEntity.transform.localPosition = Vector3.zero;

            return UniTask.CompletedTask;
        }
    }

    public sealed class ImageSpriteResolver : AddressableAssetResolver<Sprite>
    {
        [SerializeField] private UnityEngine.UI.Image _imageComponent;

        private void Awake()
        {
            if (_imageComponent != null) { return; }
            // Falls back to an Image on the same object when none is assigned in the inspector.
            _imageComponent = gameObject.GetComponent<UnityEngine.UI.Image>();
        }

        protected override UniTask AssetLoaded(Sprite asset)
        {
            if (_imageComponent == null) { throw new System.NullReferenceException($"{name}: Image Component is Null or Missing"); }

            _imageComponent.sprite = asset;
            return UniTask.CompletedTask;
        }
    }
}
