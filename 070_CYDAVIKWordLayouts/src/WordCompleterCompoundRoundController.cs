/*
 * Runs one round built on a workspace widget, a shared submit button and a themed character
 * resolver. OnInit points the canvas at the 2D orthographic overlay camera, creates the workspace,
 * wires the input and submit handlers, loads the resolver's asset and yields a frame. Valid input
 * enables submit. A submit checks the answer and plays highlight and feedback while game input is
 * blocked, then requests the next round or a retry. After wrong answers, the feedback is chosen by
 * retry count, and the third try moves on.
 */
using System.Threading;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Widgets.WordCompleter;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts
{
    public class WordCompleterCompoundRoundController : RoundController<NoneRoundControllerData>
    {
        /// <summary>
        /// Allows the round to reference the audio of instructions - can be used to stop the VO abruptly if app goes background
        /// </summary>
        private SoundPlayInstance _roundInstructionsAudioInstance;

        [SerializeField] private Transform _widgetParent;

        [SerializeField] private ThemedCharacterResolver _resolver;

        private WordLayoutsRoundView _roundView;

        private AudioService.SoundConfig _wAAudioConfig;

        /// <summary>
        /// OnInit asks the camera provider for this same layer, so the canvas uses the overlay
        /// camera of the layer the round reports.
        /// </summary>
        public override string GetCameraLayerForInstantiation => "Activity2DOrthographic";

        private IWorkspaceController _workspaceController { get; set; }

        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;

        [Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
        }
        
        public override async UniTask OnInit()
        {
            var canvas = GetComponent<Canvas>();
            var cameraToUse = _cameraUtilitiesProvider
                .GetStackOverlayCameraForCameraLayer("Activity2DOrthographic");
            canvas.worldCamera = cameraToUse;

            _roundView = GetComponent<WordLayoutsRoundView>();

            // This is awaited so that _workspaceController is set before InputChange is subscribed
            // below. The as cast in AddWidgetsToTemplate leaves it null for a widget that is not
            // an IWorkspaceController.
            await AddWidgetsToTemplate();

            SubmitButtonView.OnSubmit += OnSubmit;
            SubmitButtonView.Toggle(false);

            _workspaceController.InputChange += OnInputChanged;

            // The resolver's asset is loaded after the handlers are attached, and the yield lets
            // one frame pass before OnInit completes.
            await _resolver.LoadAsset();

            await UniTask.Yield();
        }

        /// <summary>
        /// Method which would create and add all different widgets to the Round
        /// </summary>
        private async UniTask AddWidgetsToTemplate()
        {
            IWidgetController widgetController =
                await WidgetService.CreateWidgetForLayoutType("Workspace", _roundView.transform);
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

        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default, int preDelay = 0)
        {
            // The cast leaves workspace null unless the created widget is a
            // WordCompleterCompoundWorkspaceController, and PlayPrompt would then throw. The
            // caller's token is handed on to PlayPrompt.
            var workspace = _workspaceController as WordCompleterCompoundWorkspaceController;

            await workspace.PlayPrompt(cancellationToken);
        }

        public override UniTask OnEndRound()
        {
            SubmitButtonView.Toggle(false);

            return UniTask.CompletedTask;
        }

        public override UniTask OnRetryRound()
        {
            // The reset is not awaited here, and the submit button stays off until an input change
            // reports valid input.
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
            // disables submit.
            bool valid = _workspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(valid);
            SubmitButtonView.Toggle(valid);
        }

        private void OnSubmit(object sender, TemplatesGameLogic.API.ButtonView.ButtonEventArgs eventArgs)
        {
            bool correct = _workspaceController.IsCorrect();

            // The button is switched off before feedback, so the answer cannot be submitted again
            // while the feedback plays.
            SubmitButtonView.Toggle(false);

            if (correct)
            {
                // The callback runs the transition after the feedback task finishes, while
                // OnSubmit itself returns without waiting.
                OnCorrectAnswer().GetAwaiter().OnCompleted(() =>
                {
                    InvokeNextRoundEvent();
                });
            }
            else
            {
                OnWrongAnswer().GetAwaiter().OnCompleted(() =>
                {
                    InvokeRetryCurrentRoundEvent();
                });
            }
        }

        private async UniTask OnCorrectAnswer()
        {
            // Game input is blocked from the highlight through the 500 millisecond pause and the
            // feedback event, then unblocked.
            _gameBlockEvent.RaiseEvent(true);

            await _workspaceController.OnHighlightCorrectAnswer();

            await UniTask.Delay(500);

            await _workspaceController.TriggerEvent(Constants.CorrectAnswerFeedback);

            _gameBlockEvent.RaiseEvent(false);
        }

        private async UniTask OnWrongAnswer()
        {
            // Input is blocked for the wrong-answer highlight and a 500 millisecond pause, and the
            // retry transition waits for this task.
            _gameBlockEvent.RaiseEvent(true);

            await _workspaceController.OnHighlightWrongAnswer();

            await UniTask.Delay(500);

            _gameBlockEvent.RaiseEvent(false);
        }

        /// <summary>
        /// Worked cases with the fixed limit of 3: RetryCount 1 plays feedback one and retries, 2
        /// plays feedback two and retries, and 3 plays feedback three and calls NextRound. Counts
        /// outside 1 to 3 play no feedback; 0 then retries, and 4 or more moves on.
        /// </summary>
        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            _gameBlockEvent.RaiseEvent(true);
            int currentRetryCount = RuntimeData.RetryCount;
            int maxRetries = 3;


            if (currentRetryCount == 1)
            {
                await _workspaceController.TriggerEvent(Constants.WrongAnswerFeedbackOne);
            }
            else if (currentRetryCount == 2)
            {
                await _workspaceController.TriggerEvent(Constants.WrongAnswerFeedbackTwo);
            }
            else if (currentRetryCount == 3)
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
        /// These are the event names passed to TriggerEvent on the workspace.
        /// </summary>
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
