/*
 * Wraps the activity's back, replay and checkmark buttons and the round tracker, turning button
 * submits into plain C# events for the owner to handle. Initialize must run first: it initializes
 * each view, sets the round count, subscribes the handlers and hides the replay button, and
 * OnDestroy removes those subscriptions. A back press does not cancel anything directly; it raises
 * a click-sound event and a back-popup event instead.
 */
using System;
using System.Threading.Tasks;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.Views.Template.RoundTracker;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class FrogFeederUiController : MonoBehaviour
    {
        public event Action OnCancelActivity;
        public event Action OnReplayPressed;
        public event Action OnCheckMarkPressed;
        public event Action PlayClickAudioEvent;
        public event Action DisplayBackPopupEvent;

        [SerializeField] private ButtonView _backButtonView;
        [SerializeField] private ButtonView _replayButtonView;
        [SerializeField] private ButtonView _checkMarkButtonView;
        [SerializeField] private RoundTrackerView _roundTrackerView;

        public void Initialize(int roundCount)
        {
            _roundTrackerView.Init();
            _roundTrackerView.RoundCount = roundCount;

            _backButtonView.Init();
            _replayButtonView.Init();
            _checkMarkButtonView.Init();

            _backButtonView.OnSubmit += OnBackButtonPressed;
            _replayButtonView.OnSubmit += OnReplayButtonPressed;
            _checkMarkButtonView.OnSubmit += OnCheckMarkButtonPressed;
            
            // Replay starts hidden until a caller passes true to ShowReplayButton.
            ShowReplayButton(false);
        }

        /// <summary>
        /// Completes only once the tracker's round animation finishes, so an awaiting caller waits
        /// out that animation.
        /// </summary>
        public async Task IndicateRound(int roundNumber)
        {
            _roundTrackerView.Round = roundNumber;

            await _roundTrackerView.AnimateRound();
        }

        private void OnDestroy()
        {
            _backButtonView.OnSubmit -= OnBackButtonPressed;
            _replayButtonView.OnSubmit -= OnReplayButtonPressed;
            _checkMarkButtonView.OnSubmit -= OnCheckMarkButtonPressed;

            OnCancelActivity = null;
            OnReplayPressed = null;
            OnCheckMarkPressed = null;
        }

        private async void OnBackButtonPressed(object sender, ButtonEventArgs eventArgs)
        {
            // Toggles the back button off before raising the click-audio event and then the popup
            // event.
            _backButtonView.Toggle(false);
            
            PlayClickAudioEvent?.Invoke();
            DisplayBackPopupEvent?.Invoke();
        }
        
        private void OnReplayButtonPressed(object sender, ButtonEventArgs eventArgs)
        {
            OnReplayPressed?.Invoke();
        }
        
        private void OnCheckMarkButtonPressed(object sender, ButtonEventArgs eventArgs)
        {
            OnCheckMarkPressed?.Invoke();
        }

        /// <summary>
        /// These three helpers change visibility only; the submit subscriptions stay in place.
        /// </summary>
        public void ShowCheckmarkButton(bool visible)
        {
            _checkMarkButtonView.ToggleVisibility(visible);
        }
        
        public void ShowBackButton(bool visible)
        {
            _backButtonView.ToggleVisibility(visible);
        }
        
        public void ShowReplayButton(bool visible)
        {
            _replayButtonView.ToggleVisibility(visible);
        }

        public void BounceCheckMarkButton()
        {
            _checkMarkButtonView.Bounce();
        }
    }
}
