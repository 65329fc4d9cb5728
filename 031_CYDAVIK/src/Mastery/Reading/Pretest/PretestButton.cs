/*
 * Wraps a UI element as a tappable pretest button. After injection, Init creates an interactable
 * through the injected factory, hides the button at zero scale and starts it non-interactive.
 * Every touch is sent to learning analytics. Only when the button is interactable does a touch
 * hide the helping hand, play a pop animation, raise OnTap and resolve the promise from
 * WaitForTap. Toggling interactivity fades the attached Image unless fading was turned off in
 * Init.
 */
using System;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Ui.Interactable;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Pretest
{
    public class PretestButton : MonoBehaviour
    {
        [Inject]
        IInteractableFactory _interactableFactory;

        [Inject]
        public IHelpingHandService _helpingHand;

        [Inject]
        ILearningAnalyticsService _learningAnalyticsService;

        [SerializeField]
        RectTransform _anchor;
        public RectTransform Anchor { get {  return _anchor; } }

        [SerializeField]
        string _analyticsName;

        public System.Action OnTap;
        protected Interactable _interactable;

        private bool _fadeOnInteractChange = true;
        IPromise _waitForTapPromise;

        public bool IsInteractable { get { return _interactable.IsInteractable; } }
        public bool FadeOnInteractChange { get { return _fadeOnInteractChange; } }

        public string AnalyticsName
        {
            get
            {
                return _analyticsName;
            }

            set
            {
                _analyticsName = value;
            }
        }

        /// <summary>
        /// Must run after injection, since it uses the injected factory; PretestUIContainer.Init
        /// does both in that order.
        /// </summary>
        public void Init(bool fadeOnInteractChange = true)
        {
            _fadeOnInteractChange = fadeOnInteractChange;
            _interactable = _interactableFactory.CreateDefault(gameObject, null);
            _interactable.OnTouchDownEvent += OnTouchDown;
            SetInteractable(false);

            transform.localScale = Vector3.zero;
        }

        public void SetInteractable(bool isInteractable)
        {
            // Acts only on a real change, so repeated calls with the same value do not restart the
            // fade tween.
            if (_interactable.IsInteractable != isInteractable)
            {
                _interactable.IsInteractable = isInteractable;
                if (_fadeOnInteractChange)
                {
                    // Alpha tweens over 0.5 s to 1 when enabled or to 0.35 when disabled; this
                    // needs an Image on this GameObject.
                    if (isInteractable)
                        GetComponent<UnityEngine.UI.Image>().DOFade(1, 0.5f);
                    else
                        GetComponent<UnityEngine.UI.Image>().DOFade(0.35f, 0.5f);
                }
            }
        }

        void OnTouchDown(Interactable interactable, DraggableEventArgs args)
        {
            // Recorded before the interactable check, so taps on a disabled button are logged too,
            // with the flag showing it was disabled.
            TapInteractionEvent evt = new TapInteractionEvent(args.PointerEventData.position, _analyticsName, _interactable.IsInteractable);
            _learningAnalyticsService.AddAnalyticsEvent(evt);

            if (_interactable.IsInteractable)
            {
                _helpingHand.Hide();
                transform.PopOpen();
                if (OnTap != null)
                    OnTap();
                // Resolves only while pending, so a second tap does not resolve the same promise
                // again.
                if (_waitForTapPromise != null && _waitForTapPromise.State == PromiseState.Pending)
                    _waitForTapPromise.Resolve();
            }
        }

        public IPromise WaitForTap()
        {
            // Each call replaces the stored promise, so taps no longer resolve an earlier one.
            _waitForTapPromise = new Promise();
            return _waitForTapPromise;
        }

        private void OnDestroy()
        {
            if (_interactable != null)
                _interactable.Dispose();
        }
    }
}
