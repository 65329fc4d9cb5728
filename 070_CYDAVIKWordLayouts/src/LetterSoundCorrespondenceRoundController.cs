/*
 * Runs one round in which the player works in a workspace widget and confirms with a shared submit
 * button. OnInit points the canvas at an overlay camera, creates the workspace widget, and only
 * then subscribes to its input changes. Input changes turn the submit button on or off. A submit
 * checks the answer and plays highlight and feedback while game input is blocked, then requests
 * the next round or a retry. Wrong-answer feedback escalates with the runtime retry count, and the
 * third try moves on.
 */
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using Cysharp.Threading.Tasks;
using Zenject;
using UnityEngine;

namespace CYDAVIK.WordLayouts
{
    public class LetterSoundCorrespondenceRoundController : RoundController<NoneRoundControllerData>
    {
        /// <summary>
        /// Allows the round to reference the audio of instructions - can be used to stop the VO abruptly if app goes background
        /// </summary>
        private SoundPlayInstance _roundInstructionsAudioInstance;

        [SerializeField] private Transform _widgetParent;
        
        private WordLayoutsRoundView _roundView;

        private AudioService.SoundConfig _wAAudioConfig;

        /// <summary>
        /// OnInit asks the camera provider for this same layer, so the canvas uses the overlay
        /// camera of the layer the round reports.
        /// </summary>
        public override string GetCameraLayerForInstantiation => "Activity3DPerspective";

        /// <summary>
        /// This stays null until AddWidgetsToTemplate has run. The input, submit, retry and deinit
        /// paths dereference it without a check.
        /// </summary>
        IWorkspaceController _workspaceController { get; set; }

        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;

        private AnimatedCharactersService _animatedCharactersService;
        
        private int maxRetry = 3;
        
        [Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            AnimatedCharactersService animatedCharactersService)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _animatedCharactersService = animatedCharactersService;
        }

        public override async UniTask OnInit()
        {
            var canvas = GetComponent<Canvas>();
            // Assigning this camera as the canvas world camera makes the canvas render and receive
            // input through it.
            var cameraToUse = _cameraUtilitiesProvider
                .GetStackOverlayCameraForCameraLayer("Activity3DPerspective");
            canvas.worldCamera = cameraToUse;
            
            _roundView = GetComponent<WordLayoutsRoundView>();

            // This is awaited so that _workspaceController is set before InputChange is subscribed
            // below; subscribing first would hit a null field.
            await AddWidgetsToTemplate();
            
            SubmitButtonView.OnSubmit += OnSubmit;
            // The button starts switched off, and only OnInputChanged turns it on when the
            // workspace reports valid input.
            SubmitButtonView.Toggle(false);

            _workspaceController.InputChange += OnInputChanged;
         }

        /// <summary>
        /// Method which would create and add all different widgets to the Round
        /// </summary>
        private async UniTask AddWidgetsToTemplate()
        {
            // The as cast leaves the field null if the created widget does not implement
            // IWorkspaceController, and the InputChange subscription in OnInit would then throw.
            IWidgetController widgetController = await WidgetService.CreateWidgetForLayoutType("Workspace",_roundView.transform);
            _workspaceController = widgetController as IWorkspaceController;
        }
        
        public override UniTask OnDeinit()
        {
            // Unsubscribe and dispose of widget data here
            SubmitButtonView.OnSubmit -= OnSubmit;
            _workspaceController.InputChange -= OnInputChanged;

            return UniTask.CompletedTask;
        }

        public override async UniTask OnStartRound()
        {
            SubmitButtonView.Toggle(false);
            
            await PlayPromptVO();     
        }

        public override UniTask OnEndRound()
        {
            SubmitButtonView.Toggle(false);
            
            return UniTask.CompletedTask;
        }

        public override UniTask OnRetryRound()
        {
            _workspaceController.OnReset();
         
            SubmitButtonView.Toggle(false);
            
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Placeholder for what would happen if there are no more rounds in the Activity and we display the summary screen
        /// </summary>
        private void DisplayFinalScreen()
        {

        }

        private void OnOutroComplete()
        {

        }

        private void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            // Visibility and interactivity follow the same flag, so invalid input both hides and
            // disables the submit button.
            bool valid = _workspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(valid);
            SubmitButtonView.Toggle(valid);
        }

        private void OnSubmit(object sender, TemplatesGameLogic.API.ButtonView.ButtonEventArgs eventArgs)
        {
            _templatesAudioService.PlayAudio("SFXAnswerSubmission");

            bool correct = _workspaceController.IsCorrect();

            // The button is switched off before feedback starts, so the same answer cannot be
            // submitted again while the feedback runs.
            SubmitButtonView.Toggle(false);

            if (correct)
            {
                // ContinueWith runs the round transition only after the feedback task completes,
                // while OnSubmit itself returns at once.
                OnCorrectAnswer().ContinueWith(InvokeNextRoundEvent);
            }
            else
            {
                OnWrongAnswer().ContinueWith(InvokeRetryCurrentRoundEvent);
            }
        }

        private async UniTask OnCorrectAnswer()
        {
            // Game input stays blocked through the highlight, the 500 millisecond pause and the
            // feedback event, and is unblocked at the end.
            _gameBlockEvent.RaiseEvent(true);

            await _workspaceController.OnHighlightCorrectAnswer();

            await UniTask.Delay(500);

            await _workspaceController.TriggerEvent(Constants.CorrectAnswerFeedback);
            
            _gameBlockEvent.RaiseEvent(false);
        }

        private async UniTask OnWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            
            await _workspaceController.OnHighlightWrongAnswer();
            
            await UniTask.Delay(500);

            _gameBlockEvent.RaiseEvent(false);
        }

        /// <summary>
        /// The feedback is chosen from RuntimeData.RetryCount against a limit of 3. Count 1 plays
        /// feedback one and retries. Count 2 plays feedback two and retries. Count 3 plays feedback
        /// three and calls NextRound. A count of 0 falls to the last branch, plays feedback three
        /// and retries.
        /// </summary>
        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            _gameBlockEvent.RaiseEvent(true);
            int currentRetryCount = RuntimeData.RetryCount;
            int maxRetries = CalculateMaxRetries();


            if (currentRetryCount == 1)
            {
                await _workspaceController.TriggerEvent(Constants.WrongAnswerFeedbackOne);
            }
            else if (currentRetryCount == 2 && maxRetries > 2)
            {
                await _workspaceController.TriggerEvent(Constants.WrongAnswerFeedbackTwo);
            }
            else
            {
                await _workspaceController.TriggerEvent(Constants.WrongAnswerFeedbackThree);
            }
            
            // Input is unblocked before the transition, so the next round or the retry starts with
            // input allowed.
            _gameBlockEvent.RaiseEvent(false);
            if (currentRetryCount >= maxRetries)
            {
                NextRound.Invoke();
            }
            else
            {
                await RetryRound();
            }
        }

        /// <summary>
        /// Returns the fixed limit of 3 that ActivateWrongAnswerFeedback compares RetryCount
        /// against.
        /// </summary>
        private int CalculateMaxRetries()
        {
            int phonemeCount = RuntimeData.MaxRetryCount;
            return 3;
        }

        public static class Constants
        {
            // Correct Answer Feedback Constants
            public const string CorrectAnswerFeedback = "CorrectAnswerFeedback";

            // Wrong Answer Feedback Constants for up to three phonemes
            public const string WrongAnswerFeedbackOne = "WrongAnswerFeedbackOne";
            public const string WrongAnswerFeedbackTwo = "WrongAnswerFeedbackTwo";
            public const string WrongAnswerFeedbackThree = "WrongAnswerFeedbackThree";
        }
    }
}
