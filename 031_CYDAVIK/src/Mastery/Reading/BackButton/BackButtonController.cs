/*
 * Drives the back-button prompt: the back button opens a confirmation panel, and its cancel, yes
 * and no buttons close it again. Each open or close plays as a timeline on the view's
 * PlayableDirector and is reported through events and a promise. OnReady must run before any click
 * arrives, because it wires the button listeners and gives each event a no-op handler so it can be
 * raised without a null check.
 */
using CYDAVIK.CoroutineServices.V1.Core;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Reading.BackButton
{
    public class BackButtonController : Controller<IBackButtonView>, IBackButtonController
    {
        [Inject]
        private ICoroutineService _coroutineService;

        public event Action BackButtonSelected;

        public event Action CancelButtonSelected;

        public event Action YesButtonSelected;

        public event Action NoButtonSelected;

        public override void OnReady()
        {
            base.OnReady();

            // Assigning the events here replaces any handlers subscribed earlier, so subscribers
            // must attach after OnReady.
            BackButtonSelected = () => { };
            CancelButtonSelected = () => { };
            YesButtonSelected = () => { };
            NoButtonSelected = () => { };

            View.Panel.SetActive(false);

            View.BackRequestButton.onClick.AddListener(OnBackButtonHit);
            View.CancelButton.onClick.AddListener(OnCancelButtonHit);
            View.YesButton.onClick.AddListener(OnYesButtonHit);
            View.NoButton.onClick.AddListener(OnNoButtonHit);

            IsEnabled = true;
        }

        private void OnBackButtonHit()
        {
            BackButtonSelected();
            ShowMenu(true);
        }

        private void OnCancelButtonHit()
        {
            CancelButtonSelected();
            ShowMenu(false);
        }

        private void OnYesButtonHit()
        {
            // Unlike the other handlers, this one closes the panel and stops the director before
            // raising its event.
            ShowMenu(false);
            QuickExit();
            YesButtonSelected();
        }

        private void OnNoButtonHit()
        {
            NoButtonSelected();
            ShowMenu(false);
        }

        public IPromise ShowMenu(bool toShow)
        {
            // The showing flag flips at once, before the timeline plays, so
            // BackButtonService.OnBackButtonPressed already sees the new state mid-transition.
            View.SetIsShowingBackButtonScreen(toShow);
            IPromise promise = new Promise();

            if (toShow)
            {
                _coroutineService.RunCoroutine(PlayTransition(View.ShowBackButtonScreen, promise));
            }
            else
            {
                _coroutineService.RunCoroutine(PlayTransition(View.HideBackButtonScreen, promise));
            }

            return promise;
        }

        public void SetQuestionText(string text)
        {
            View.QuestionText.text = text;
        }

        public void QuickExit()
        {
            View.PlayableDirector.Stop();
        }

        /// <summary>
        /// Resolves the promise once the timeline's duration has elapsed, or after a single yield
        /// when no asset is set. The panel is deactivated only when the played asset is the view's
        /// hide timeline, compared by reference.
        /// </summary>
        public IEnumerator<float> PlayTransition(PlayableAsset currentPlayable, IPromise promise)
        {
            yield return 0.0f;

            if (currentPlayable != null)
            {
                View.PlayableDirector.Play(currentPlayable);
                yield return _coroutineService.WaitForSeconds((float) (currentPlayable.duration));
                if (currentPlayable == View.HideBackButtonScreen)
                {
                    View.Panel.SetActive(false);
                }
            }
            promise.Resolve();
        }

        public bool IsEnabled
        {
            // The getter reads only interactable, while the setter also shows or hides the
            // button's GameObject.
            get { return View.BackRequestButton.interactable; }
            set
            {
                View.BackRequestButton.interactable = value;
                View.BackRequestButton.gameObject.SetActive(value);
            }
        }
    }
}
