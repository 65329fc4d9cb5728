/*
 * Creates answer option objects for multiple-choice rounds. For each spawn request, it loads the
 * shared option prefab and, if given, the option's display sprite, both from addressables. It then
 * creates the object under the requested parent, initialises it, attaches any extra children and
 * moves it onto the requested camera layer. A failed load throws instead of returning a partial
 * item.
 */
using System;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesMultipleChoiceReading.Exceptions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemFactory
{
    public class MultipleChoiceItemFactory
    {
        private const string BasePrefabAddressableKey = "MultipleChoiceOptionPrefab";

        private AddressableLoader _addressableLoader;
        private GameObjectFactory _gameObjectFactory;
        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider;

        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, GameObjectFactory gameObjectFactory, ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider)
        {
            _addressableLoader = addressableLoader;
            _gameObjectFactory = gameObjectFactory;
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
        }
        
        public async UniTask<MultipleChoiceInteractiveOption> CreateNewButtonItem(MultipleChoiceItemSpawnData spawnData)
        {
            var multipleChoiceOption = spawnData.MultipleChoiceOption;
            // The base prefab is requested on every call. A null result stops creation with an
            // exception.
            var basePrefab = await _addressableLoader.LoadAssetAsync<GameObject>(BasePrefabAddressableKey);
            if (basePrefab == null)
            {
                throw new MultipleChoiceFailedToLoadAddressableException(BasePrefabAddressableKey);
            }

            // Resolves to null when the option has no display image key, and the created option
            // then hides its image.
            var customTextureSprite = await LoadDisplayImage(multipleChoiceOption.DisplayImage);
            
            return InstantiateNewButtonItem(spawnData, basePrefab, customTextureSprite);
        }

        private MultipleChoiceInteractiveOption InstantiateNewButtonItem(MultipleChoiceItemSpawnData spawnData, 
            GameObject basePrefab, Sprite customTextureSprite)
        {
            // Created under SpawnParent via the injected factory, and the prefab is expected to
            // carry a MultipleChoiceInteractiveOption.
            var gameObject = _gameObjectFactory.Create(basePrefab, spawnData.SpawnParent);
            var itemOption = gameObject.GetComponent<MultipleChoiceInteractiveOption>();
            itemOption.Init(spawnData, customTextureSprite);
            
            if (spawnData.AdditionalChildren != null)
            {
                // The true argument keeps the children's world position, rotation and scale when
                // they move under the item.
                spawnData.AdditionalChildren.transform.SetParent(itemOption.AdditionalChildrenTransform, true);
            }
            
            // The layer change runs last, after the additional children have been attached under
            // the item.
            _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer(spawnData.CameraLayer, itemOption.gameObject);

            return itemOption;
        }

        /// <summary>
        /// A null or empty key returns null without loading. A key that loads nothing throws,
        /// naming that key.
        /// </summary>
        private async UniTask<Sprite> LoadDisplayImage(string displayImageKey)
        {
            Sprite customTextureSprite = null;
            if (!string.IsNullOrEmpty(displayImageKey))
            {
                customTextureSprite = await _addressableLoader.LoadAssetAsync<Sprite>(displayImageKey);
                if (customTextureSprite == null)
                {
                    throw new MultipleChoiceFailedToLoadAddressableSpriteException(displayImageKey);
                }
            }
            return customTextureSprite;
        }
    }
}
