/*
 * Puts an addressable sprite onto a UI Image when the object starts. Subclasses only supply the
 * asset key. On Start, the base class loads the sprite through the injected loader and assigns it
 * to the Image. The Image comes from the inspector, or from the same GameObject when left empty.
 * Injection has to happen before Start runs, because the load reads the loader field.
 */
using CYDAVIK.AddressableLoadingFramework.Components;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.MasteryUI.API.Mono
{
    public abstract class ProductSpriteAddressableResolver : BaseAddressableResolver
    {
        /// <summary>
        /// Each subclass returns one fixed key; the host, logo and splash resolvers are the three
        /// shown.
        /// </summary>
        protected abstract string AssetKey { get; }
        
        [Inject]
        protected AddressableLoader loader;
        
        [SerializeField]
        private Image _imageComponent;

        private void OnValidate()
        {
            // Keeps an Image that was set by hand and looks one up only when the field is empty.
            if (_imageComponent != null) return;

            _imageComponent = GetComponent<Image>();
        }

        /// <summary>
        /// Because this is async void, an exception thrown during the load is not returned to any
        /// caller.
        /// </summary>
        private async void Start()
        {
            await LoadAddressableInternal();
        }

        public override async UniTask LoadAddressableInternal()
        {
            var resource = await loader.LoadAssetAsync<Sprite>(AssetKey);
            await LoadAddressable(resource);
        }

        private UniTask LoadAddressable(Sprite asset)
        {
            // The check runs after the sprite has loaded, so a missing Image is only reported at
            // that point.
            if (_imageComponent == null)
            {
                throw new System.NullReferenceException(name + ": Audio Source Component is Null or Missing");
            }

            _imageComponent.sprite = asset;
            return UniTask.CompletedTask;
        }
    }
}
