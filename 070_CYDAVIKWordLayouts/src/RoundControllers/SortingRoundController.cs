/*
 * Runs a sorting round whose workspace widget must also implement ISortingWorkspace. OnInit binds
 * the canvas to the overlay camera of the activity layer, loads the toy character from its
 * resolver, creates the workspace under the round view, and subscribes to submit, input-change and
 * global pause events. Prompt voice-over and the drop-zone labels run under a token source that is
 * replaced at each round start and cancelled by a replay or a submit. A submit stops the
 * inactivity timer, checks the answer and plays highlight feedback before raising the next-round
 * or retry event. Wrong-answer feedback then advances the round or retries it, based on a fixed
 * retry ceiling.
 */
using System;
using System.Threading;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Directors;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Widgets.Sorting.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.RoundControllers
{
    /// <summary>
    /// The attribute guarantees the WordLayoutsRoundView that OnInit fetches. The Canvas that
    /// OnInit also fetches is not guaranteed and must be on the same object.
    /// </summary>
    [RequireComponent(typeof(WordLayoutsRoundView))]
    public class SortingRoundController : RoundController<NoneRoundControllerData>
    {
        [SerializeField] private Transform _widgetParent;
        /// <summary>
        /// Consumed once by LoadToy, which keeps its character and transform and then destroys the
        /// component.
        /// </summary>
        [SerializeField] private ThemedCharacterResolver _mainResolverComponent;
        public override string GetCameraLayerForInstantiation => "Activity3DPerspective";
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        private AnimatedCharactersService _animatedCharactersService;
        private WordLayoutsRoundView _roundView;
        /// <summary>
        /// Stays null until AddWidgetsToTemplate finishes inside OnInit.
        /// </summary>
        private IWorkspaceController _workspaceController { get; set; }
        private SoundPlayInstance _roundInstructionsAudioInstance;

        private SoundConfig _wAAudioConfig;
        private ICharacterDirector _toyDirector;
        private Transform _toyRoot;
        private Transform _tileAttachStart;
        private Transform _tileAttach;
        /// <summary>
        /// Token source for the prompt running now. It is null before the first round and after a
        /// submit or replay.
        /// </summary>
        private CancellationTokenSource _promptVOCancellationTokenSource;

        [Inject]
        private void InjectDependencies(
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            AnimatedCharactersService animatedCharactersService)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _animatedCharactersService = animatedCharactersService;
        }

        public override async UniTask OnInit()
        {
            var canvas = GetComponent<Canvas>();
            // Points the canvas at the overlay camera stacked for the activity layer, so the UI
            // renders and takes raycasts through that camera.
            var camera = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer(GetCameraLayerForInstantiation);
            canvas.worldCamera = camera;

            // The toy loads before the widgets are created.
            await LoadToy();

            _roundView = GetComponent<WordLayoutsRoundView>();
            await AddWidgetsToTemplate();

            SubmitButtonView.OnSubmit += OnSubmit;
            SubmitButtonView.Toggle(false);
            _workspaceController.InputChange += OnInputChanged;
            // Global pause is forwarded to the workspace as a game-block flag.
            _activityEvents.PauseEvent.Register(OnGlobalPauseEvent);

            await UniTask.Yield();
        }

        private async UniTask LoadToy()
        {
            // Runs at most once per resolver: the field is nulled after use, so later calls do
            // nothing. Destroy removes only the component, so the transform kept as the toy root
            // survives.
            if (_mainResolverComponent != null)
            {
                await _mainResolverComponent.LoadAsset();
                _toyDirector = _mainResolverComponent.Character;

                _toyRoot = _mainResolverComponent.transform;

                Destroy(_mainResolverComponent);
                _mainResolverComponent = null;
            }
        }

        private async UniTask AddWidgetsToTemplate()
        {
            // The widget is parented to the round view's transform rather than a serialized
            // parent.
            var widget = await WidgetService.CreateWidgetForLayoutType("Workspace", _roundView.transform);
            _workspaceController = widget as IWorkspaceController;
        }

        public override UniTask OnDeinit()
        {
            SubmitButtonView.OnSubmit -= OnSubmit;
            _workspaceController.InputChange -= OnInputChanged;
            _activityEvents.PauseEvent.DeRegister(OnGlobalPauseEvent);
            return UniTask.CompletedTask;
        }

        public override async UniTask OnStartRound()
        {
            SubmitButtonView.Toggle(false);

            // Cancels and disposes any prompt still running from an earlier round before creating
            // a fresh source. The null-conditional covers the first round.
            _promptVOCancellationTokenSource?.Cancel();
            _promptVOCancellationTokenSource?.Dispose();
            _promptVOCancellationTokenSource = new CancellationTokenSource();
            
            await PlayPromptVO(_promptVOCancellationTokenSource.Token);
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

        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default, int preDelay = 0)
        {
            if (!string.IsNullOrEmpty(RuntimeData.RoundData.PromptAudio))
            {
                // The same token reaches the delay, the audio, the wait and the label playback, so
                // a cancel stops the sequence at whichever step is running.
                await UniTask.Delay(preDelay, cancellationToken: cancellationToken);
                var item = await _templatesAudioService.PlayAudio(RuntimeData.RoundData.PromptAudio, group: MixerGroupNames.VO, cancellationToken: cancellationToken);
                await _templatesAudioService.WaitUntilAudioIsDone(item, cancellationToken);
                // Drop-zone labels play only after the voice-over finishes. The cast means the
                // workspace must implement ISortingWorkspace, or this call throws.
                await (_workspaceController as ISortingWorkspace).PlayDropzoneLabels(1000, cancellationToken);
            }
        }

        protected override async UniTask GlobalReplayAction()
        {
            // Cancels the prompt so a replay does not overlap it. Nulling the field makes the next
            // OnStartRound skip the cancel.
            if (_promptVOCancellationTokenSource != null)
            {
                _promptVOCancellationTokenSource.Cancel();
                _promptVOCancellationTokenSource.Dispose();
                _promptVOCancellationTokenSource = null;
            }
            
            base.GlobalReplayAction();
        }

        private void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            var isInputValid = _workspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(isInputValid);
            SubmitButtonView.Toggle(isInputValid);
        }

        private void OnGlobalPauseEvent(bool paused)
        {
            (_workspaceController as ISortingWorkspace).OnGameBlockEventTriggered(paused);
        }

        /// <summary>
        /// A submit cuts off any prompt or label playback still running, in the same way as
        /// GlobalReplayAction.
        /// </summary>
        private void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            if (_promptVOCancellationTokenSource != null)
            {
                _promptVOCancellationTokenSource.Cancel();
                _promptVOCancellationTokenSource.Dispose();
                _promptVOCancellationTokenSource = null;
            }
            
            _roundInactivity.Stop();

            _templatesAudioService.PlayAudio(GeneralSfxAudioConfig.AnswerSubmission);
            var isCorrect = _workspaceController.IsCorrect();

            // Submit stays disabled until the next workspace input change enables it again.
            SubmitButtonView.Toggle(false);

            if (isCorrect)
                OnCorrectAnswer().GetAwaiter().OnCompleted(InvokeNextRoundEvent);
            else
                OnWrongAnswer().GetAwaiter().OnCompleted(InvokeRetryCurrentRoundEvent);
        }

        private async UniTask OnCorrectAnswer()
        {
            // The correct path leaves input blocked; only the wrong path unblocks.
            _gameBlockEvent.RaiseEvent(true);

            _templatesAudioService.PlayAudio("SFXCorrectSubmit");
            await _workspaceController.OnHighlightCorrectAnswer();
            
            await UniTask.Delay(500);
            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");
        }

        private async UniTask OnWrongAnswer()
        {
            // Input is blocked for the highlight and a 500 ms pause, then unblocked before the
            // retry event is raised.
            _gameBlockEvent.RaiseEvent(true);

            _templatesAudioService.PlayAudio("SFXIncorrectSubmit");
            await _workspaceController.OnHighlightWrongAnswer();
            await UniTask.Delay(500);

            _gameBlockEvent.RaiseEvent(false);
        }

        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            // Input is blocked again while the retry feedback plays.
            _gameBlockEvent.RaiseEvent(true);
            var retryCount = RuntimeData.RetryCount;
            var maxRetries = CalculateMaxRetries();


            // The ceiling comes from CalculateMaxRetries, which returns 3. Retry 1 plays One,
            // retry 2 plays Two (3 > 2), and retry 3 plays Three and then calls NextRound. Retry 1
            // or 2 awaits RetryRound.
            if (retryCount == 1)
            {
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackOne");
            }
            else if (retryCount == 2 && maxRetries > 2)
            {
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackTwo");
            }
            else
            {
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackThree");
            }

            if (retryCount >= maxRetries)
                NextRound();
            else
                await RetryRound();
        }

        private int CalculateMaxRetries()
        {
            var _ = RuntimeData.MaxRetryCount;
            return 3;
        }
    }
}
