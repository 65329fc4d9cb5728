using System;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.TemplatesGameLogic.Exceptions;
using CYDAVIK.TemplatesGameLogic.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic.Factories
{
    /// <summary>
    /// Factory to load and instantiate activity templates.
    /// </summary>
    internal class ActivityTemplateFactory : IDisposable
    {
        private AddressableLoader _addressableLoader;
        private GameObjectFactory _gameObjectFactory;

        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, GameObjectFactory gameObjectFactory)
        {
            _addressableLoader = addressableLoader;
            _gameObjectFactory = gameObjectFactory;
        }

        /// <summary>
        /// Loads and instantiates the prefab for the given addressable key, and gets its
        /// IActivityController component.
        /// </summary>
        /// <param name="addressableKey"> The key to load on Addressables. </param>
        /// <param name="parent"> The root transform that the new instance will be a child of. </param>
        /// <returns> The IActivityController instance from the new activity. </returns>
        /// <exception cref="ActivityTemplateFactoryNullOrWhitespaceAddressableKeyException">
        /// Thrown when <paramref name="addressableKey"/> is null or whitespace.
        /// </exception>
        /// <exception cref="ActivityTemplateFactoryNullPrefabException">
        /// Thrown when the loaded asset is null or not a <see cref="GameObject"/>.
        /// </exception>
        /// <exception cref="ActivityTemplateFactoryMissingActivityControllerException">
        /// Thrown when the new GameObject doesn't have an IActivityController component.
        /// </exception>
        public async UniTask<IActivityController> Load(string addressableKey, Transform parent)
        {
            if (string.IsNullOrWhiteSpace(addressableKey))
            {
                throw new ActivityTemplateFactoryNullOrWhitespaceAddressableKeyException();
            }
            
            var prefab = await _addressableLoader.LoadAssetAsync<GameObject>(
                addressableKey,
                null,
                Addressables.MergeMode.Intersection);
            
            if (prefab == null)
            {
                throw new ActivityTemplateFactoryNullPrefabException(addressableKey);
            }

            // Placed at the parent origin with identity rotation. The instance is created before
            // the component check, so it is left in the scene when the check throws.
            var instance = _gameObjectFactory.Create(prefab,
                new Vector3(0, 0, 0),
                new Quaternion(0, 0, 0, 1),
                parent);

            if (!instance.TryGetComponent(out IActivityController activityController))
            {
                throw new ActivityTemplateFactoryMissingActivityControllerException(addressableKey);
            }

            return activityController;
        }

        /// <summary>
        /// Only drops references; the loaded prefab and instance stay alive.
        /// </summary>
        public void Dispose()
        {
            _addressableLoader = null;
            _gameObjectFactory = null;
        }
    }
}
