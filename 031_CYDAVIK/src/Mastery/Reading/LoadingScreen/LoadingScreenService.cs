/*
 * Owns one lazily created loading screen: the first show instantiates the "Loading_Screen"
 * resource and builds its controller through the MVC factory, and later calls reuse it until
 * Destroy clears it. Show calls set the back-button handler's loading flag before delegating. The
 * progress and cancel-button calls keep a step counter and forward straight to the controller, so
 * a screen must exist before they are used.
 */
using System;
using CYDAVIK.Mastery.Reading.NativeBackButton;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.LoadingScreen
{
    public class LoadingScreenService : ILoadingScreenService
    {
        [Inject] private ILogService _logService;
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory                       _mvcFactory;
        [Inject] private IMasteringReadingBackButtonHandler _backButtonhandler;

        private ILoadingScreenController _controller;
        /// <summary>
        /// Starts at 1, so AdvanceProgressBar before any SetProgressBar still divides by a non-zero
        /// max.
        /// </summary>
        private int _progressMax = 1;
        /// <summary>
        /// Last step sent to the controller; AdvanceProgressBar counts on from it.
        /// </summary>
        private int _progressStep;

        public IPromise ShowFlash( bool toShow )
        {
            // The flag follows the requested state even before the screen exists.
            _backButtonhandler.IsLoading = toShow;

            if (_controller != null)
            {
                return _controller.ShowTransition(toShow);
            }

            // With no controller yet, the screen is created first and shown once creation
            // resolves.
            return Initialize().Then( () => _controller.ShowTransition(toShow) );
        }

        public IPromise ShowScreen( bool toShow, Action cancelCallback = null, string pretestCID = "")
        {
            _backButtonhandler.IsLoading = toShow;

            if (_controller != null)
            {
                return _controller.ShowScreen(toShow, cancelCallback, pretestCID);
            }

            return Initialize().Then( () => _controller.ShowScreen(toShow, cancelCallback, pretestCID) );
        }

        public IPromise Initialize( Action cancelCallback = null )
        {
            // Creation happens once; later calls change nothing, including the cancel callback.
            if (_controller != null)
            {
                return Promise.Resolved();
            }

            _logService.Info("Loading Screen is being Created!!");

            GameObject loadingScreenPrefab = Resources.Load<GameObject>("Loading_Screen");
            loadingScreenPrefab = GameObject.Instantiate(loadingScreenPrefab);

            IUnityMvcRequest unityMvcRequest = _unityMvcRequestFactory.Create().WithRootGameObject(loadingScreenPrefab);
            _controller = _mvcFactory.Create<ILoadingScreenController, ILoadingScreenView>(unityMvcRequest);
            if (cancelCallback != null)
            {
                _controller.CancelButtonSelected = cancelCallback;
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Destroys the instance and clears _controller, so a later show creates the screen again.
        /// </summary>
        public IPromise Destroy()
        {
            if (_controller != null && _controller.View != null && _controller.View.LoadingScreenPrefab != null)
            {
                GameObject.Destroy(_controller.View.LoadingScreenPrefab);
            }

            // Cleared even when nothing was destroyed, so the next show builds a fresh instance.
            _controller = null;

            return Promise.Resolved();
        }

        /// <summary>
        /// This and the methods below use _controller without a null check, so Initialize or a show
        /// must have run first.
        /// </summary>
        public void DisableCancelButton( bool hide = true )
        {
            // With the callback cleared, the button does nothing when clicked, whether or not it
            // stays visible.
            _controller.CancelButtonSelected = null;
            _controller.CancelButtonVisible = !hide;
        }

        public void EnableCancelButton( Action cancelCallback )
        {
            _controller.CancelButtonSelected = cancelCallback;
            _controller.CancelButtonVisible = true;
        }

        /// <summary>
        /// For example, SetProgressBar(1, 4) followed by two AdvanceProgressBar calls sends 2/4 and
        /// then 3/4 to the controller.
        /// </summary>
        public void SetProgressBar( int step, int max )
        {
            _progressStep = step;
            _progressMax = max;
            _controller.SetProgressBar( _progressStep, _progressMax );
        }

        public void AdvanceProgressBar()
        {
            _progressStep++;
            _controller.SetProgressBar( _progressStep, _progressMax );
        }
    }
}
