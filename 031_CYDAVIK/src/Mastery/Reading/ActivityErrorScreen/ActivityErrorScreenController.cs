/*
 * Drives the activity error popup view: it hides the panel when ready, forwards back-button clicks
 * through the BackButtonSelected event, and toggles the fade and panel together on request.
 */
using System;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.ActivityErrorScreen
{
    public class ActivityErrorScreenController : Controller<IActivityErrorScreenView>, IActivityErrorScreenController
    {
        public event Action BackButtonSelected;
        [Inject] private ICoroutineService _coroutineService;

        public override void OnReady()
        {
            base.OnReady();
            // Assignment replaces any handlers attached earlier with a no-op, so raising the event
            // needs no null check, but subscriptions must come after OnReady.
            BackButtonSelected = () => { };

            View.Panel.SetActive(false);

            View.BackButton.onClick.AddListener(OnBackHit);
        }

        private void OnBackHit()
        {
            BackButtonSelected();
        }

        /// <summary>
        /// Shows or hides the fade and the panel at once; the uh-oh sound plays when it shows.
        /// </summary>
        public IPromise ShowPopup(bool toShow)
        {
            View.SetIsShowingActivityErrorScreen(toShow);
            View.BlackFade.gameObject.SetActive(toShow);
            View.Panel.SetActive(toShow);
            if (toShow)
            {
                View.UhOhAudio.Play();
            }
            // All changes happen synchronously, so the returned promise is already resolved.
            return Promise.Resolved();
        }

        public bool IsActive
        {
            get { return View.Panel.activeSelf; }
        }
    }
}
