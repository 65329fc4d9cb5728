/*
 * Spawns the current round's reactive prop from round runtime data and relays feedback events to
 * it. Creation reads a JSON token from the round data, converts it to ReactiveGamePropsData, loads
 * the prefab by its Addressables key, instantiates it under the given parent, waits one frame,
 * activates it and awaits its Initialize. One prop is held at a time. Missing data, an empty key
 * or no current prop only log a warning.
 */
using Zenject;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;

using CYDAVIK.TemplatesCharacters.API.Services.Interfaces;
using CYDAVIK.TemplatesCharacters.API.Interfaces;
using CYDAVIK.TemplatesCharacters.API.FeedbackEvents;
using CYDAVIK.TemplatesCharacters.Data;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;

namespace CYDAVIK.TemplatesCharacters.ReactiveGameProps
{
    public class ReactiveGamePropService : IReactiveGamePropService
    {
        private GameObjectFactory _gameObjectFactory;
        private AddressableLoader _addressableLoader;
        private IRuntimeDataService _runtimeDataService;

        private IReactiveGameProp _currentReactiveGameProp;

        /// <summary>
        /// The constructor is private, so instances come from the Zenject container.
        /// </summary>
        [Inject]
        private ReactiveGamePropService(
            GameObjectFactory gameObjectFactory,
            AddressableLoader addressableLoader,
            IRuntimeDataService runtimeDataService)
        {
            _gameObjectFactory = gameObjectFactory;
            _addressableLoader = addressableLoader;
            _runtimeDataService = runtimeDataService;
        }

        public async UniTask CreateGamePropForCurrentRound(Transform gamePropParent)
        {
            // A null token means the round has no prop, and only a warning is logged.
            var jToken = _runtimeDataService.RuntimeData.RoundData.ReactiveGamePropData;
            if (jToken != null)
            {
                ReactiveGamePropsData reactiveGamePropsData = jToken.ToObject<ReactiveGamePropsData>();
                await LoadAndCreateGameProp(reactiveGamePropsData, gamePropParent);
            }
            else
            {
                Debug.LogWarning("The reactive game prop data Jtoken is null. This may be intentional but this warning is thrown just case.");
            }
        }

        /// <summary>
        /// Destroys the prop and clears the reference, so later feedback calls only warn until a
        /// new one is created.
        /// </summary>
        public void CleanUpGamePropForCurrentRound()
        {
            _currentReactiveGameProp?.Destroy();
            _currentReactiveGameProp = null;
        }

        public async UniTask PlayReactionToFeedbackEvent(ReactiveGamePropFeedbackEvent feedbackEventType)
        {
            if (_currentReactiveGameProp != null)
            {
                // Completes when the prop's reaction completes; for the host prop that is after
                // its clip's completion event.
                await _currentReactiveGameProp.PlayReactionToFeedbackEvent(feedbackEventType);
            }
            else
            {
                Debug.LogWarning("The current round's reactive game prop is null. This may be intentional but this warning is thrown just case.");
            }
        }

        #region Private Methods
        private async UniTask LoadAndCreateGameProp(ReactiveGamePropsData reactiveGamePropsData, Transform gamePropParent)
        {
            if (string.IsNullOrEmpty(reactiveGamePropsData.AddressableKey))
            {
                Debug.LogWarning("The current round's reactive game prop addressable key is null or empty. This may be intentional but this warning is thrown just case.");
            }
            else
            {
                var gameProp = await _addressableLoader.LoadAssetAsync<GameObject>(reactiveGamePropsData.AddressableKey);
                GameObject instantiatedGameObject = _gameObjectFactory.Create(gameProp, gamePropParent);

                // The prop is activated one Update frame after creation, and Initialize is awaited
                // only after that.
                await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
                instantiatedGameObject.SetActive(true);
                // A previous prop is not destroyed here; only CleanUpGamePropForCurrentRound
                // destroys it.
                _currentReactiveGameProp = instantiatedGameObject.GetComponent<IReactiveGameProp>();
                await _currentReactiveGameProp.Initialize();
            }
        }
        #endregion
    }
}
