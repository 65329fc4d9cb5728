/*
 * Runs one round of a word-completer activity on a canvas drawn by the 2D orthographic overlay
 * camera. OnInit creates a workspace widget and hooks the submit button and the workspace's input
 * changes to this controller, and OnDeinit unhooks them. During a round, each input change shows
 * and enables submit only when the workspace reports valid input. A submit checks the answer,
 * plays the highlight and feedback, then raises the next-round or retry event.
 * ActivateWrongAnswerFeedback picks its feedback by retry count and moves on after the second
 * retry.
 */
using CYDAVIK.WordLayouts.Widgets.WordCompleter;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Widgets;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Threading;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts
{
    public class WordCompleterRoundController : RoundController<NoneRoundControllerData>
    {
        SoundPlayInstance _roundInstructionsAudioInstance;
        [SerializeField] Transform _widgetParent;
        [SerializeField] ThemedCharacterResolver _resolver;

        WordLayoutsRoundView _roundView;
        CYDAVIK.AudioService.SoundConfig _wAAudioConfig;

        private IWorkspaceController _workspaceController { get; set; }
        ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        public override string GetCameraLayerForInstantiation => "Activity2DOrthographic";

        [Inject]
        void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
        }

        public override async UniTask OnInit()
        {
            // The canvas uses the overlay camera for the same layer name that
            // GetCameraLayerForInstantiation reports.
            GetComponent<Canvas>().worldCamera = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer("Activity2DOrthographic");
            _roundView = GetComponent<WordLayoutsRoundView>();
            // The widget is created under this round's own transform; anything that does not
            // implement IWorkspaceController becomes null below.
            var createdController = await WidgetService.CreateWidgetForLayoutType("Workspace", transform);

            _workspaceController = createdController as IWorkspaceController;

            if (_workspaceController == null)
            {
                Debug.LogError("Failed to Create Workspace");
                // Returning here leaves the submit and input handlers unsubscribed and skips
                // loading the character asset.
                return;
            }

            SubmitButtonView.OnSubmit += OnSubmit;
            // The button starts disabled, and in this class only OnInputChanged enables it again.
            SubmitButtonView.Toggle(false);

            _workspaceController.InputChange += OnInputChanged;

            // The character asset loads after the events are wired, and the Yield hands control
            // back to the player loop once before OnInit completes.
            await _resolver.LoadAsset();
            await UniTask.Yield();
        }

        public override UniTask OnDeinit()
        {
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
            // The cast requires the workspace to be a WordCompleterWorkspaceController; any other
            // type makes it throw.
            await ((WordCompleterWorkspaceController)_workspaceController).PlayPrompt(cancellationToken);
        }

        public override UniTask OnEndRound()
        {
            SubmitButtonView.Toggle(false);

            return UniTask.CompletedTask;
        }

        public override UniTask OnRetryRound()
        {
            // The workspace is reset and submit stays disabled until a new valid input arrives.
            _workspaceController.OnReset();
            SubmitButtonView.Toggle(false);

            return UniTask.CompletedTask;
        }

        void DisplayFinalScreen()
        {
        }

        void OnOutroComplete()
        {
        }

        void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            // Visibility and interactable state come from the same flag, so invalid input both
            // hides and disables the button.
            var isInputValid = _workspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(isInputValid);
            SubmitButtonView.Toggle(isInputValid);
        }

        void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            bool isCorrect = _workspaceController.IsCorrect();
            // Submit is disabled at once, so it stays off while the feedback runs.
            SubmitButtonView.Toggle(false);

            if (isCorrect)
            {
                // OnCompleted registers a continuation instead of awaiting, so this handler
                // returns at once. The next-round event fires only after the highlight, the 500 ms
                // pause and the feedback finish.
                OnCorrectAnswer().GetAwaiter().OnCompleted(
                    () =>
                    {
                        InvokeNextRoundEvent();
                    });
            }
            else
            {
                OnWrongAnswer().GetAwaiter().OnCompleted(
                    () =>
                    {
                        InvokeRetryCurrentRoundEvent();
                    });
            }
        }

        async UniTask OnCorrectAnswer()
        {
            // The block event is raised with true for the whole sequence and with false at its
            // end. If an awaited step throws, the false call never runs.
            _gameBlockEvent.RaiseEvent(true);
            await _workspaceController.OnHighlightCorrectAnswer();
            await UniTask.Delay(500);
            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");
            _gameBlockEvent.RaiseEvent(false);
        }

        async UniTask OnWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await _workspaceController.OnHighlightWrongAnswer();
            await UniTask.Delay(500);
            _gameBlockEvent.RaiseEvent(false);
        }

        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            _gameBlockEvent.RaiseEvent(true);
            // With maxRetries fixed at 2, RetryCount 1 plays WrongAnswerFeedbackOne and retries.
            // RetryCount 2 plays WrongAnswerFeedbackTwo and invokes NextRound. A count of 0 plays
            // nothing and retries, and 3 or more plays nothing and moves on.
            int retryCount = RuntimeData.RetryCount;
            int maxRetries = 2;

            if (retryCount == 1)
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackOne");
            else if (retryCount == 2)
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackTwo");

            _gameBlockEvent.RaiseEvent(false);

            if (retryCount >= maxRetries)
                NextRound.Invoke();
            else
                await RetryRound();
        }
    }
}
