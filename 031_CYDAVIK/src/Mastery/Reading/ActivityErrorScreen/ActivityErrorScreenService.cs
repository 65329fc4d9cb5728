/*
 * Owns the single persistent activity error popup. Initialize creates it once from a Resources
 * prefab and wires its controller, and ShowPopup and IsActive forward to that controller. When the
 * back button is pressed, the popup is hidden first, and the BackButtonSelected callback runs once
 * that hide's promise resolves. ShowPopup, IsActive and Destroy need a prior Initialize, since
 * they dereference the controller.
 */
using System;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.ActivityErrorScreen
{
    public class ActivityErrorScreenService : IActivityErrorScreenService
    {
        [Inject] private ILogService _logService;
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;
        private IActivityErrorScreenController _controller;


        public Action BackButtonSelected { get; set; }


        public IPromise Initialize()
        {
            // Reset on every call, even when the screen already exists, so callers should assign
            // their callback after Initialize.
            BackButtonSelected = () => { };

            if (_controller != null)
            {
                return Promise.Resolved();
            }

            return CreateActivityErrorScreen();
        }

        public IPromise ShowPopup(bool toShow)
        {
            return _controller.ShowPopup(toShow);
        }

        public bool IsActive
        {
            get { return _controller.IsActive; }
        }

        private IPromise CreateActivityErrorScreen()
        {
            _logService.Info("activity error panel is being created");
            var promise = new Promise();
            var activityErrorScreenPrefabPrefab = Resources.Load<GameObject>("ActivityErrorScreenPrefab");
            activityErrorScreenPrefabPrefab = Object.Instantiate(activityErrorScreenPrefabPrefab);
            // Keeps the popup alive across scene loads until Destroy removes it.
            Object.DontDestroyOnLoad(activityErrorScreenPrefabPrefab);

            var request = _unityMvcRequestFactory.Create().WithRootGameObject(activityErrorScreenPrefabPrefab);
            _controller = _mvcFactory.Create<IActivityErrorScreenController, IActivityErrorScreenView>(request);
            _controller.BackButtonSelected += OnBackButtonSelected;
            promise.Resolve();
            return promise;
        }

        private void OnBackButtonSelected()
        {
            // The delegate is read when the click happens, so a callback assigned after the screen
            // was created is still the one invoked.
            _controller.ShowPopup(false).Then(BackButtonSelected);
        }

        /// <summary>
        /// _controller is cleared, so a later Initialize recreates the screen.
        /// </summary>
        public IPromise Destroy()
        {
            Object.Destroy(_controller.View.ActivityErrorScreenPrefab);
            _controller.BackButtonSelected -= OnBackButtonSelected;
            _controller = null;
            return Promise.Resolved();
        }
    }
}
