/*
 * Boots an activity when its object starts. It deserializes the container's configuration JSON
 * into general settings, seeds the runtime data and sends the activity-start analytics event. It
 * then loads the activity controller and game hierarchy prefabs through Addressables, initializes
 * them, dismisses the loading screen and launches the activity, awaiting each step in turn. Any
 * exception in this sequence is logged, reported as a cancel analytics event and raised as the
 * activity-cancel event. NextRound and RetryRound forward to the controller's debug triggers.
 */
using System;
using System.Threading.Tasks;
using CYDAVIK.ActivityFramework;
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.MasteryAnalyticsService.Activity;
using CYDAVIK.MasteryUI.API.Audio;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Data;
using CYDAVIK.TemplatesGameLogic.API.GameHierarchy;
using CYDAVIK.TemplatesGameLogic.Factories;
using CYDAVIK.TemplatesGameLogic.Interfaces;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesGameLogic
{
    public class TemplateGameManager : ActivityState
    {
        private DiContainer _diContainer;
        private IGeneralSettingsDeserializerService _generalSettingsDeserializerService;
        private IRuntimeDataService _runtimeDataService;
        private LoadingScreenActions _loadingScreenActions;
        private IMasteryUIAudioService _masteryUIAudioService;
        private GameSetupData _gameSetupData;
        private ActivityEvents _activityEvents;
        private IMasteryActivityAnalyticsService _activityAnalyticsService;

        private IActivityController _activityController;
        private IGameHierarchyInitializer _gameHierarchyInitializer;

        [Inject]
        private void InjectDependencies(
            DiContainer diContainer,
            IGeneralSettingsDeserializerService generalSettingsDeserializerService,
            IRuntimeDataService runtimeDataService,
            LoadingScreenActions loadingScreenActions,
            ITemplatesAudioService templatesAudioService,
            IMasteryUIAudioService masteryUIAudioService,
            GameSetupData gameSetupData,
            ActivityEvents activityEvents,
            IMasteryActivityAnalyticsService activityAnalyticsService)
        {
            _diContainer = diContainer;
            _generalSettingsDeserializerService = generalSettingsDeserializerService;
            _runtimeDataService = runtimeDataService;
            _loadingScreenActions = loadingScreenActions;
            _masteryUIAudioService = masteryUIAudioService;
            _gameSetupData = gameSetupData;
            _activityEvents = activityEvents;
            _activityAnalyticsService = activityAnalyticsService;
        }

        /// <summary>
        /// Initialize catches the exceptions from its own steps, so failures are handled there and
        /// not in this async void method.
        /// </summary>
        private async void Start()
        {
            await Initialize();
        }

        public override async Task Initialize()
        {
            try
            {
                // This is the raw JSON handed to the activity through the inherited Container
                // configuration.
                var jsonData = Container.Configuration.Data;
                var generalSettings = _generalSettingsDeserializerService.Deserialize(jsonData);
                
                _runtimeDataService.Init(generalSettings);
                // The activity's analytics start here: its scoring events and id go to /Activity/End/.
                _activityAnalyticsService.DispatchActivityStartAnalyticsEvent(generalSettings.ActivityId.ToString(), generalSettings.Mode,
                    generalSettings.ModuleId.ToString(), generalSettings.NodeId.ToString(), null, adaptiveProcessData: generalSettings.AdaptiveProcessData);
                // The round counter is reset to 0 before any round code runs.
                _runtimeDataService.RuntimeData.Round = 0;

                // Initializes all our services
                await _masteryUIAudioService.Initialize();               
                // A null or empty key in the settings falls back to the default controller key
                // from GameSetupData.
                await SetupActivityController(generalSettings.ActivityTemplateAddressableKey);
                await SetupGameHierarchy();         
                // OnActivityEnd is passed as the completion callback and raises ActivityEndEvent.
                await _activityController.Initialize(OnActivityEnd);

                // Dismiss loading screen
                _loadingScreenActions.DismissLoadingScreen(false);
                
                // Launch after all systems are initialized
                await _activityController.LaunchActivity();
            }
            catch (JsonException e)
            {
                // A JsonException from deserialization is reported with the reason
                // "deserialization_error"; every other exception is reported below with
                // "unknown_error".
                Debug.LogException(e);
                Debug.LogError("Couldn't deserialize activity from server, canceling activity");
                _activityAnalyticsService.DispatchActivityCancelAnalyticsEvent("deserialization_error");
                // On this path the loading screen is dismissed only if the failure happened after
                // that step.
                _activityEvents.ActivityCancelEvent.RaiseEvent();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError("Unhandled exception in activity initialization, canceling activity");
                _activityAnalyticsService.DispatchActivityCancelAnalyticsEvent("unknown_error");
                _activityEvents.ActivityCancelEvent.RaiseEvent();
            }
        }

        private async Task SetupActivityController(string overrideActivityControllerAddressableKey)
        {
            // Example: null or "" loads DefaultActivityControllerAddressableKey. A whitespace key
            // such as " " is not empty, so it is passed on, and ActivityTemplateFactory.Load
            // throws on it.
            var toLoadAddressableKey = string.IsNullOrEmpty(overrideActivityControllerAddressableKey)
                ? _gameSetupData.DefaultActivityControllerAddressableKey
                : overrideActivityControllerAddressableKey;

            // The factory is created through the container so that its [Inject] method runs and
            // receives the loader and GameObjectFactory.
            var activityTemplateFactory = _diContainer.Instantiate<ActivityTemplateFactory>();
            // The controller is spawned under this manager's parent, as a sibling of this object.
            _activityController = await activityTemplateFactory.Load(toLoadAddressableKey, transform.parent);
            // Binding the loaded instance makes it resolvable as IActivityController from this
            // container from now on.
            _diContainer.Bind<IActivityController>().FromInstance(_activityController).AsSingle();
            activityTemplateFactory.Dispose();
        }
        
        private async Task SetupGameHierarchy()
        {
            var gameHierarchyPrefabFactory = _diContainer.Instantiate<GameHierarchyPrefabFactory>();
            _gameHierarchyInitializer = await gameHierarchyPrefabFactory.Load(_gameSetupData.GameHierarchyAddressableKey, transform.parent);
            // The hierarchy finishes initializing before Initialize goes on to the controller's
            // own Initialize call.
            await _gameHierarchyInitializer.Initialize();
            gameHierarchyPrefabFactory.Dispose();
        }

        private void OnActivityEnd()
        {
            // The ?. skips raising the event when _activityEvents was never injected.
            _activityEvents?.ActivityEndEvent.RaiseEvent();
        }
        
        public void NextRound()
        {
            // _activityController is set only once SetupActivityController has completed, so this
            // needs that step of Initialize to have finished.
            _activityController.TriggerDebugNextRound();
        }

        public void RetryRound()
        {
            _activityController.TriggerDebugRetryRound();
        }
    }
}
