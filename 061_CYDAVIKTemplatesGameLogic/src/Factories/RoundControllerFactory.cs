using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.Exceptions;
using CYDAVIK.TemplatesGameLogic.Interfaces;
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic.Factories
{
    /// <summary>
    /// Responsible for loading and creating the current round controller prefab
    /// </summary>
    internal class RoundControllerFactory : IDisposable
    {
        #region Members

        private GameObjectFactory      _gameObjectFactory;
        private AddressableLoader      _addressableLoader;
        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider = default;

        #endregion //Members

        #region Methods

        [Inject]
        private void InjectDependencies(GameObjectFactory diContainer,
                                        AddressableLoader addressableLoader,
                                        ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider)
        {
            _gameObjectFactory = diContainer;
            _addressableLoader = addressableLoader;
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
        }

        /// <summary>
        /// Loads the round controller prefabs
        /// </summary>
        /// <param name="addressableKey">round controller prefab to load</param>
        /// <returns></returns>
        public async UniTask<IRoundController> Load(string addressableKey)
        {
            if (string.IsNullOrWhiteSpace(addressableKey))
            {
                throw new RoundControllerFactoryNullOrWhitespaceAddressableKeyException();
            }

            // The loader's result is checked for null below, so a failed load surfaces as the
            // prefab exception rather than a null reference later.
            GameObject loadedPrefab = await _addressableLoader.LoadAssetAsync<GameObject>(addressableKey);

            if (loadedPrefab == null)
            {
                throw new RoundControllerFactoryNullPrefabException(addressableKey);
            }

            // The camera layer is read from the loaded prefab before instantiation, because the
            // parent transform depends on it and must be known when the instance is created.
            var cameraLayer = string.Empty;

            // layer will be loaded on the prefab, get it from round controller, because it will set it's static var cameraLayer that is defined per round controller and will
            // be the same for all instances.
            if (loadedPrefab.TryGetComponent(out IRoundController roundController))
            {
                // The value is defined per round controller type, so reading it from the prefab
                // gives the same layer every instance would report.
                cameraLayer = roundController.GetCameraLayerForInstantiation;
            }
            else
            {
                // A prefab without a round controller is rejected before anything is instantiated,
                // so nothing is left in the scene.
                throw new RoundControllerFactoryMissingRoundControllerException(addressableKey);
            }

            var cameraParentTransform = _templateCameraUtilitiesProvider.GetRootParentTransformForCameraLayer(cameraLayer);

            // The instance is created at the origin with no rotation, under the root transform of
            // its camera layer.
            GameObject instancedRoundController = _gameObjectFactory.Create(loadedPrefab, Vector3.zero, Quaternion.identity, cameraParentTransform);

            if (instancedRoundController.TryGetComponent(out IRoundController returnRoundController))
            {
                // Converting the layer happens only after the component is confirmed, so a broken
                // prefab is not moved to the camera layer.
                _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer(cameraLayer, instancedRoundController);
                return returnRoundController;
            }

            throw new RoundControllerFactoryMissingRoundControllerException(addressableKey);
        }

        /// <summary>
        /// Disposes the member data
        /// </summary>
        public void Dispose()
        {
            // The camera utilities provider is not cleared here; only these two references are
            // released.
            _gameObjectFactory = null;
            _addressableLoader = null;
        }

        #endregion //Methods
    }
} //namespace CYDAVIK.TemplatesGameLogic.Factories
