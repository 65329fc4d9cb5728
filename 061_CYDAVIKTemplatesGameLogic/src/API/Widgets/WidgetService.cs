using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.Exceptions;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic.API.Widgets
{
    public sealed class WidgetService : IWidgetService
    {
        #region Members

        #region Data Structures

        public class WidgetDataStructure
        {
            [JsonProperty]
            public string AddressableKey;
            [JsonProperty]
            public string LayoutType;
        }

        private class WidgetPrefabStructure
        {
            public GameObject Prefab;
            public JToken Data;

            public WidgetPrefabStructure(GameObject prefab, JToken data)
            {
                Prefab = prefab;
                Data = data;
            }
        }

        #endregion //Data Structures

        private AddressableLoader      _addressableLoader;
        private GameObjectFactory      _gameObjectFactory;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider = default;
        private string _roundControllerCameraLayer = default;

        /// <summary>
        /// Stores the loaded prefab assets in memory. Layout type lets us override a prefab with a different data depending on the round content. It will always
        /// instantiate the last one on the dictionary
        /// </summary>
        private Dictionary<string, WidgetPrefabStructure> _loadedLayoutLabeledPrefabs = new Dictionary<string, WidgetPrefabStructure>();

        /// <summary>
        /// Unlabeled widgets may be used by different rounds, so we need to store as many instances of the prefab as we need.
        /// </summary>
        private Dictionary<string, List<WidgetPrefabStructure>> _loadedUnlabeledPrefabs = new Dictionary<string, List<WidgetPrefabStructure>>();

        /// <summary>
        /// Stores a list of the instanced widgets on memory.
        /// </summary>
        private List<IWidgetController> _createdPrefabs = new List<IWidgetController>();
        #endregion //Members

        #region Methods

        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, GameObjectFactory gameObjectFactory, ITemplateCameraUtilitiesProvider cameraUtilitiesProvider)
        {
            _addressableLoader = addressableLoader;
            _gameObjectFactory = gameObjectFactory;
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
        }

        /// <summary>
        /// Initializes the widget service by loading the widget prefabs
        /// </summary>
        /// <param name="widgetsRawData">Raw data of the widgets to load</param>
        /// <param name="roundControllerCameraLayer">Camera layer of the round controller</param>
        /// <returns></returns>
        public async UniTask Initialize(JToken[] widgetsRawData, string roundControllerCameraLayer)
        {
            // Every widget created later is moved to this layer, so it must be set before any
            // create call.
            _roundControllerCameraLayer = roundControllerCameraLayer;

            foreach (var widgetRawData in widgetsRawData)
            {
                // Each entry is registered in order; a failure part way leaves the earlier entries
                // registered.
                var widgetData = widgetRawData.ToObject<WidgetDataStructure>();

                var addressableKey = widgetData.AddressableKey;

                if (string.IsNullOrEmpty(addressableKey))
                {
                    throw new WidgetServiceNullOrWhitespaceAddressableKeyException();
                }

                var loadedPrefab = await LoadPrefabData(addressableKey);

                if (loadedPrefab == null)
                {
                    throw new WidgetServiceNullPrefabException(addressableKey);
                }

                var prefabStructure = new WidgetPrefabStructure(loadedPrefab, widgetRawData);

                // Entries with a layout type go to the labeled map, keyed by layout type; the
                // others are grouped by addressable key.
                if (string.IsNullOrEmpty(widgetData.LayoutType))
                {
                    // Several entries may share an addressable key with different data; each gets
                    // its own structure, so one instance is created per entry.
                    if (_loadedUnlabeledPrefabs.ContainsKey(addressableKey))
                    {
                        // Prefab and it's widget data were already added, just add a copy of the structure to the list to call later with the appropriate data
                        _loadedUnlabeledPrefabs[addressableKey].Add(prefabStructure);
                    }
                    else
                    {
                        // Prefab type was not added yet, add the first element to the dictionary list.
                        var list = new List<WidgetPrefabStructure>();
                        list.Add(prefabStructure);
                        _loadedUnlabeledPrefabs.Add(addressableKey, list);
                    }
                }
                else
                {
                    // A repeated layout type throws instead of replacing the earlier entry.
                    if (_loadedLayoutLabeledPrefabs.ContainsKey(widgetData.LayoutType))
                    {
                        throw new WidgetServiceDuplicateLayoutTypeException(widgetData.LayoutType);
                    }
                    else
                    {
                        _loadedLayoutLabeledPrefabs.Add(widgetData.LayoutType, prefabStructure);
                    }
                }
            }
        }

        /// <summary>
        ///  Deinitializes the widget service and destroys the created widget GameObjects
        /// </summary>
        /// <returns></returns>
        public async UniTask DeInitialize()
        {
            //Destroy cached prefabs.
            _loadedLayoutLabeledPrefabs.Clear();
            // Caches are cleared first; created instances are tracked separately and are still
            // deinitialized below.
            _loadedUnlabeledPrefabs.Clear();

            foreach (var widget in _createdPrefabs)
            {
                // Call virtual deinit on the abstract widget controller class
                await widget.Deinit();
                // Deinit is awaited before the object is destroyed so the controller can clean up
                // while its GameObject exists.
                Object.Destroy(widget.GameObject);
            }

            _createdPrefabs.Clear();
        }

        /// <summary>
        /// Loads the widget prefab for the given addressable key
        /// </summary>
        /// <param name="addressableKey">Addressable key of the widget prefab</param>
        /// <returns></returns>
        private async UniTask<GameObject> LoadPrefabData(string addressableKey)
        {
            // The result may be null; the caller turns that into an exception.
            return await _addressableLoader.LoadAssetAsync<GameObject>(addressableKey);
        }

        /// <summary>
        /// Instantiates the widget prefab for the requested address key in the parent you requested and initialized with the appropriate widget data.
        ///
        /// Local data is loaded with the following priority Layout Type -> Addressable Key .
        /// 
        /// For example: 
        ///     - A round is asking for a "ScoreboardForRound1" with a specific Layout Type, but your content requires a ScoreboardForRound1 prefab when you use the type "ScoreboardForRound2". 
        ///     - You need to define a prefab with Addressable Key "ScoreboardForRound2" and Layout Type "ScoreboardForRound1" 
        ///     - Since the layout type is defined, it will give priority to it and load the "ScoreboardForRound2" prefab with the Layout Type data you asked for "ScoreboardForRound1"
        /// </summary>
        /// <param name="layoutType">Layout Type of the widget</param>
        /// <param name="parent">Instantiated prefab parent</param>
        /// <returns></returns>
        public async UniTask<IWidgetController> CreateWidgetForLayoutType(string layoutType, Transform parent)
        {
            if (!_loadedLayoutLabeledPrefabs.ContainsKey(layoutType))
            {
                throw new WidgetServiceLayoutTypeNotFoundException(layoutType);
            }

            var prefabStructureInformation = _loadedLayoutLabeledPrefabs[layoutType];

            // A new instance is created on every call; the cached prefab is reused.
            var loadedPrefabInstance = _gameObjectFactory.Create(prefabStructureInformation.Prefab, parent);

            if (loadedPrefabInstance.TryGetComponent(out IWidgetController instancedWidgetController))
            {
                // Tracked before Init so the instance is destroyed on DeInitialize even if Init
                // fails.
                _createdPrefabs.Add(instancedWidgetController);
                _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer(_roundControllerCameraLayer, loadedPrefabInstance);
                await instancedWidgetController.Init(prefabStructureInformation.Data);

                return instancedWidgetController;
            }
            else
            {
                throw new WidgetServiceMissingWidgetControllerForLayoutTypeException(layoutType);
            }
        }

        /// <summary>
        /// Creates one instance per registered entry for this key, each initialized with its own
        /// data, in registration order.
        /// </summary>
        public async UniTask<List<IWidgetController>> CreateAllWidgetsForAddressableKeyWithoutLayoutType(string addressableKey, Transform parent)
        {
            if (!_loadedUnlabeledPrefabs.ContainsKey(addressableKey))
            {
                throw new WidgetServiceAddressableKeyNotFoundException(addressableKey);
            }

            var listToReturn = new List<IWidgetController>();

            var loadedPrefabStructures = _loadedUnlabeledPrefabs[addressableKey];

            // Iterate the widgets created from this address key. Remember we allow the user to have two widget definitions in the round controller json pointing at the same asset but using a different data layout.
            foreach (var widgetStructure in loadedPrefabStructures)
            {
                // If a later instance lacks a controller, the exception is thrown after earlier
                // instances were created and tracked.
                var loadedPrefabInstance = _gameObjectFactory.Create(widgetStructure.Prefab, parent);

                if (loadedPrefabInstance.TryGetComponent(out IWidgetController instancedWidgetController))
                {
                    _createdPrefabs.Add(instancedWidgetController);
                    _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer(_roundControllerCameraLayer, loadedPrefabInstance);
                    await instancedWidgetController.Init(widgetStructure.Data);
                    listToReturn.Add(instancedWidgetController);
                }
                else
                {
                    throw new WidgetServiceMissingWidgetControllerForAddressableException(addressableKey);
                }
            }

            return listToReturn;
        }
        #endregion //Methods
    }
} //namespace CYDAVIK.TemplatesGameLogic.API.Widgets
