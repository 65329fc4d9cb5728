/*
 * Runs one round of the word-layouts activity on a canvas drawn by the 3D perspective overlay
 * camera. OnInit loads the themed character and creates a workspace widget under the round view.
 * It then hooks the submit button and the workspace's input changes, and OnDeinit unhooks them.
 * Each round plays the prompt voice-over and enables submit only while the input is valid. A
 * submit highlights the answer and then raises the next-round or retry event.
 * ActivateWrongAnswerFeedback picks one of three feedback events by retry count and advances once
 * the count reaches three.
 */
using System.Threading;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts
{
    public class WordLayoutsRoundController : RoundController<NoneRoundControllerData>
    {
        private IWorkspaceController _workspaceController { get; set; }

        SoundPlayInstance _roundInstructionsAudioInstance;

        [SerializeField] Transform _widgetParent;

        [SerializeField]
        ThemedCharacterResolver _mainResolverComponent;
        WordLayoutsRoundView _roundView;

        CYDAVIK.AudioService.SoundConfig _wAAudioConfig;

        ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        AnimatedCharactersService _animatedCharactersService;

        public override string GetCameraLayerForInstantiation => "Activity3DPerspective";

        int maxRetry = 3;

        [Inject]
        void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider, AnimatedCharactersService animatedCharactersService)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _animatedCharactersService = animatedCharactersService;
        }

        public override async UniTask OnInit()
        {
            Canvas templateCanvas = GetComponent<Canvas>();
            Camera wordLayoutsCamera = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer("Activity3DPerspective");
            templateCanvas.worldCamera = wordLayoutsCamera;

            // The character asset finishes loading before the round view is read and the workspace
            // widget is created.
            await LoadToy();

            // _roundView must be set before AddWidgetsToTemplate, which parents the new widget
            // under its transform.
            _roundView = GetComponent<WordLayoutsRoundView>();

            await AddWidgetsToTemplate();
            
            SubmitButtonView.OnSubmit += OnSubmit;
            SubmitButtonView.Toggle(false);

            _workspaceController.InputChange += OnInputChanged;

            await UniTask.Yield();
        }

        private async UniTask LoadToy()
        {
            // After loading, the resolver component is destroyed and the field cleared, so later
            // calls skip loading. Destroy on a component removes only that component, not its
            // GameObject.
            if (_mainResolverComponent != null)
            {
                await _mainResolverComponent.LoadAsset();
                Destroy(_mainResolverComponent);
                _mainResolverComponent = null;
            }
        }

        private async UniTask AddWidgetsToTemplate()
        {
            var createdController = await WidgetService.CreateWidgetForLayoutType("Workspace", _roundView.transform);
            // A widget that does not implement IWorkspaceController leaves this field null.
            _workspaceController = createdController as IWorkspaceController;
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

        void DisplayFinalScreen()
        {
        }

        void OnOutroComplete()
        {
        }

        void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            var isInputValid = _workspaceController.IsInputValid();
            // Visibility and interactable state come from the same flag, so invalid input both
            // hides and disables submit.
            SubmitButtonView.ToggleVisibility(isInputValid);
            SubmitButtonView.Toggle(isInputValid);
        }

        void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            bool isCorrect = _workspaceController.IsCorrect();
            // Submit is disabled at once and stays off until the next valid input change.
            SubmitButtonView.Toggle(false);

            if (isCorrect)
            {
                // OnCompleted registers a continuation instead of awaiting, so this handler
                // returns at once. InvokeNextRoundEvent runs only after the highlight, the 500 ms
                // pause and the feedback event finish.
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
            // This logs the retry count as it stands at submit time, before either feedback
            // continuation has run.
            Debug.Log(RuntimeData.RetryCount);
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
            int retryCount = RuntimeData.RetryCount;
            // With the limit at 3, RetryCount 1 plays WrongAnswerFeedbackOne and retries, and 2
            // plays WrongAnswerFeedbackTwo and retries. RetryCount 3 plays
            // WrongAnswerFeedbackThree and invokes NextRound. A count of 0 also plays
            // WrongAnswerFeedbackThree, then retries.
            int maxRetries = CalculateMaxRetries();

            if (retryCount == 1)
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackOne");
            else if (retryCount == 2 && maxRetries > 2)
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackTwo");
            else
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackThree");

            _gameBlockEvent.RaiseEvent(false);

            if (retryCount >= maxRetries)
                NextRound.Invoke();
            else
                await RetryRound();
        }

        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default, int preDelay = 0)
        {
            // With no prompt audio there is no delay and no playback; the method completes at
            // once.
            if (string.IsNullOrEmpty(RuntimeData.RoundData.PromptAudio)) { return; }

            // preDelay is in milliseconds, because UniTask.Delay takes an int millisecond count.
            await UniTask.Delay(preDelay);

            // The clip plays on the VO mixer group, and the method then waits for it to finish, so
            // OnStartRound completes only after the prompt ends.
            SoundPlayInstance promptPlayHandle = await _templatesAudioService.PlayAudio(RuntimeData.RoundData.PromptAudio, null, MixerGroupNames.VO);
            await _templatesAudioService.WaitUntilAudioIsDone(promptPlayHandle, cancellationToken);
        }

        /// <summary>
        /// Returns a fixed limit of 3, which ActivateWrongAnswerFeedback uses to choose the second
        /// feedback event and to decide when to stop retrying.
        /// </summary>
        private int CalculateMaxRetries()
        {
            _ = RuntimeData.MaxRetryCount;
            return 3;
        }
    }
}
