/*
 * Runs the wrap-up step of an activity. When its scene starts, it loads the base wrap-up prefab
 * through the addressable loader, instantiates it next to itself and drives the controller found
 * on it. The controller's Continue and Retry events come back here: Continue ends the activity and
 * Retry asks the state loader to load a state. Initialize must finish before Begin, because Begin
 * plays the sound and shows the controller that Initialize stored.
 */
using System;
using System.Threading.Tasks;
using CYDAVIK.ActivityFramework;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Zenject;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using Cysharp.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine;

namespace CYDAVIK.TemplatesWrapUpScreen.API
{
    public class WrapUpScreenManager : ActivityState
    {
        /// <summary>
        /// Addressable key of the prefab that Initialize loads; that prefab must carry a
        /// WrapUpScreenController component.
        /// </summary>
        private static readonly string BaseWrapUpScreenName = 
            "BaseWrapUpScreenPrefab";
        
        [Inject] 
        private readonly ActivityEvents _activityEvents;
        
        [Inject]
        private readonly StateLoaderActions _stateLoaderActions;

        [Inject] 
        private readonly ITemplatesAudioService _audioService;

        [Inject]
        private readonly AddressableLoader _addressableLoader;

        [Inject]
        private readonly GameObjectFactory _gameObjectFactory;

        private WrapUpScreenController _wrapUpScreenController;

        /// <summary>
        /// As the other activity states, the state starts itself when its scene is loaded.
        /// </summary>
        private async void Start()
        {
            // The order matters: the screen is built and hidden first, then the loading screen is
            // dismissed, and only then is the screen shown.
            await Initialize();
            await LoadingScreenActions.DismissLoadingScreen(false);
            Begin();
        }

        public override async Task Initialize()
        {
            try
            {
                WrapUpScreenController wrapUpScreenController = 
                    await LoadAndInstantiateWrapUpScreen(BaseWrapUpScreenName);

                _wrapUpScreenController = wrapUpScreenController;
                // The handlers are attached before Init, so they are in place for any button click
                // once the screen is shown.
                _wrapUpScreenController.Continue += OnContinue;
                _wrapUpScreenController.Retry += OnRetry;
                
                 await _wrapUpScreenController.Init();
            }
            catch (Exception e)
            {
                // Failures in loading or initializing are logged and not rethrown.
                Debug.LogException(e);
            }
        }

        public void Begin()
        {
            PlayWrapUpSound();
            _wrapUpScreenController.Begin();
        }

        private void OnContinue(object sender, EventArgs eventArgs)
        {
            _wrapUpScreenController.Deinit();

            // The end event is raised only when ActivityEvents was injected.
            _activityEvents?.ActivityEndEvent.RaiseEvent();
        }

        public void PlayWrapUpSound()
        {
            _audioService.PlayAudio("wrap_up_screen_show");
        }
        
        private void OnRetry(object sender, EventArgs eventArgs)
        {
            _wrapUpScreenController.Deinit();

            // Asks the state loader to load a state from this container's Configuration.
            _stateLoaderActions.LoadState(Container.Configuration);
        }
        
        private async UniTask<WrapUpScreenController> LoadAndInstantiateWrapUpScreen(
            string addressableKey)
        {
            GameObject wrapUpPrefab = await _addressableLoader
                .LoadAssetAsync<GameObject>(addressableKey);
            
            // Parenting to transform.parent places the screen as a sibling of this object rather
            // than as its child.
            GameObject wrapUpGameObject = _gameObjectFactory.Create(wrapUpPrefab, transform.parent);

            WrapUpScreenController wrapUpScreen = wrapUpGameObject
                .GetComponent<WrapUpScreenController>();

            return wrapUpScreen;
        }
    }
}
