/*
 * Loads a prefab from Addressables by key, creates it under the given parent through the injected
 * GameObjectFactory, and returns the IGameHierarchyInitializer found on the new instance. Its
 * dependencies arrive through the Zenject [Inject] method, so it must be created by a container,
 * as TemplateGameManager does with DiContainer.Instantiate, before Load is called. Dispose only
 * clears the two references.
 */
using System;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.TemplatesGameLogic.API.GameHierarchy;
using CYDAVIK.TemplatesGameLogic.Exceptions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic.Factories
{
    internal class GameHierarchyPrefabFactory : IDisposable
    {
        private AddressableLoader _addressableLoader;
        private GameObjectFactory _gameObjectFactory;

        [Inject]
        private void InjectDependencies(AddressableLoader contentLoaderService, GameObjectFactory gameObjectFactory)
        {
            _addressableLoader = contentLoaderService;
            _gameObjectFactory = gameObjectFactory;
        }

        public async UniTask<IGameHierarchyInitializer> Load(string addressableKey, Transform parent)
        {
            // An empty, null or whitespace key is rejected before any load is started.
            if (string.IsNullOrWhiteSpace(addressableKey))
            {
                throw new GameHierarchyFactoryNullOrWhitespaceAddressableKeyException();
            }

            var prefab = await _addressableLoader.LoadAssetAsync<GameObject>(addressableKey, null, Addressables.MergeMode.Intersection);
            // A null prefab is reported together with the key, so the missing or wrong asset can
            // be identified.
            if (prefab == null)
            {
                throw new GameHierarchyFactoryNullPrefabException(addressableKey);
            }
            
            // The instance gets a zero position and the identity rotation, whose x, y, z, w are 0,
            // 0, 0, 1.
            var instance = _gameObjectFactory.Create(prefab,
                new Vector3(0, 0, 0),
                new Quaternion(0, 0, 0, 1),
                parent);

            // TryGetComponent looks only at the root object of the instance, so the initializer
            // must sit on the prefab root and not on a child.
            if (!instance.TryGetComponent(out IGameHierarchyInitializer gameHierarchyInitializer))
            {
                throw new GameHierarchyFactoryMissingGameHierarchyInitializerException(addressableKey);
            }

            return gameHierarchyInitializer;
        }

        public void Dispose()
        {
            _addressableLoader = null;
            _gameObjectFactory = null;
        }
    }
}
