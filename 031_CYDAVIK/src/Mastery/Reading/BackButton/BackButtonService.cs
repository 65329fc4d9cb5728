/*
 * Builds the back-button UI from Resources under a given parent and wraps it in a
 * BackButtonController. It forwards the controller's four selections as its own events after
 * logging each as an analytics tap. It also registers with the native back-button handler, so an
 * OS back press acts like a tap on whichever button fits the panel's current state. Initialize
 * must be called first, because it assigns _controller, which ShowMenu, OnBackButtonPressed and
 * IsEnabled all dereference.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.NativeBackButton;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.BackButton
{
    public class BackButtonService : IBackButtonService, IBackButtonListener
    {
        [Inject]
        private ILogService _logService;
        [Inject]
        private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject]
        private IMvcFactory _mvcFactory;
        [Inject]
        private IMasteringReadingBackButtonHandler _nativeBackButtonHandler;
        [Inject]
        private ILearningAnalyticsService _learningAnalyticsService;

        private IBackButtonController _controller;
        /// <summary>
        /// Kept only so OnBackButtonPressed can decide whether the OS should go on with the back
        /// press.
        /// </summary>
        private MenuType _menuType;

        public event Action BackButtonSelected;

        public event Action CancelButtonSelected;

        public event Action YesButtonSelected;

        public event Action NoButtonSelected;

        public IPromise Initialize(MenuType menu, Transform parentTransform)
        {
            _menuType = menu;
            // Resetting to no-op handlers lets the forwarding methods raise events without null
            // checks, and it drops any earlier subscribers.
            BackButtonSelected = () => { };
            CancelButtonSelected = () => { };
            YesButtonSelected = () => { };
            NoButtonSelected = () => { };
            _nativeBackButtonHandler.AddListener(this);
            // The promise from CreateReturnToButton comes back already resolved, since setup
            // itself is synchronous.
            return CreateReturnToButton(menu, parentTransform).Then(() => { _controller.View.ReturnToPrefab.SetActive(true); });
        }

        private IPromise ShowMenu(bool toShow)
        {
            return _controller.ShowMenu(toShow);
        }

        private IPromise CreateReturnToButton(MenuType menu, Transform parentTransform)
        {
            _logService.Info("Return To Menu is being Created!");
            SetupFromResources(menu, parentTransform);

            Promise promise = new Promise();
            promise.Resolve();
            return promise;
        }

        private void SetupFromResources(MenuType menu, Transform parentTransform)
        {
            // The show timeline and question text are the same for every menu type; only the
            // Pretest layout below differs.
            GameObject backButtonObj = Resources.Load<GameObject>("ReturnToPrefab");
            PlayableAsset showTimeline = null;
            PlayableAsset hideButtonTimeline = Resources.Load<PlayableAsset>("BackButtonHide");
            string question = string.Empty;

            showTimeline = Resources.Load<PlayableAsset>("BackButtonShow_Game");
            question = "Do you want to stop playing?";

            // Instantiate replaces the loaded prefab reference with the scene instance, which
            // becomes the MVC root for the controller and view.
            backButtonObj = GameObject.Instantiate(backButtonObj, parentTransform);

            IUnityMvcRequest request = _unityMvcRequestFactory.Create().WithRootGameObject(backButtonObj);

            _controller = _mvcFactory.Create<IBackButtonController, IBackButtonView>(request);

            // Timelines are set on the view after creation. PlayTransition compares against the
            // hide timeline by reference to know when to deactivate the panel.
            _controller.View.SetShowBackButtonTimeline(showTimeline);
            _controller.View.SetHideBackButtonTimeline(hideButtonTimeline);
            _controller.SetQuestionText(question);

            _controller.BackButtonSelected += OnBackButtonSelected;
            _controller.CancelButtonSelected += OnCancelButtonSelected;
            _controller.NoButtonSelected += OnNoButtonSelected;
            _controller.YesButtonSelected += OnYesButtonSelected;

            // Pretest swaps in the "BUT_Back" sprite and moves and resizes the button's
            // RectTransform; other menu types keep the prefab's layout.
            if (menu == MenuType.Pretest)
            {
                var image = _controller.View.BackRequestButton.GetComponent<Image>();
                var transform = _controller.View.BackRequestButton.GetComponent<RectTransform>();
                image.sprite = Resources.Load<Sprite>("BUT_Back");
                transform.anchoredPosition = new Vector2(50, -50);
                transform.sizeDelta = new Vector2(160, 160);
            }
        }

        private void OnBackButtonSelected()
        {
            // Each forwarding handler logs a tap at Input.mousePosition under a fixed label, then
            // re-raises the matching event to this service's subscribers.
            _learningAnalyticsService.LogTap(Input.mousePosition, true, "BackButton");
            BackButtonSelected();
        }

        private void OnCancelButtonSelected()
        {
            _learningAnalyticsService.LogTap(Input.mousePosition, true, "ReturnMenuXButton");
            CancelButtonSelected();
        }

        private void OnYesButtonSelected()
        {
            _learningAnalyticsService.LogTap(Input.mousePosition, true, "ReturnMenuYesButton");
            YesButtonSelected();
        }

        private void OnNoButtonSelected()
        {
            _learningAnalyticsService.LogTap(Input.mousePosition, true, "ReturnMenuNoButton");
            NoButtonSelected();
        }

        // Called by native to forward back button press from OS, returns isBackButtonHandlingComplete
        public bool OnBackButtonPressed()
        {
            // This branches on the view's showing flag, which ShowMenu sets before the transition
            // plays. The service opens or closes the panel itself here because the forwarding
            // handlers only log and raise events.
            if (_controller.View.IsShowingBackButtonScreen)
            {
                // do the same thing that the player would do after hitting "Cancel"
                OnCancelButtonSelected();
                ShowMenu(false);
            }
            else
            {
                // do the same thing that the player would do after hitting the backbutton
                OnBackButtonSelected();
                ShowMenu(true);

                // return false if the OS should handle the rest of the back button process
                if (_menuType == MenuType.Hub)
                {
                    // For Hub the panel is still opened, but returning false lets the OS continue
                    // its own back handling. Every other path reports the press as fully handled.
                    return false;
                }
            }
            return true;
        }

        public bool IsEnabled
        {
            get
            {
                return _controller.IsEnabled;
            }

            set
            {
                _controller.IsEnabled = value;
            }
        }
    }
}
