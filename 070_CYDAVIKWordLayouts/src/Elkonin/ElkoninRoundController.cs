/*
 * Runs one round of an Elkonin activity. OnInit points the canvas at the overlay camera, creates
 * the workspace widget, subscribes to submit and input-change events and loads the toy model.
 * Input changes show the submit button only while the workspace reports valid input. Submitting
 * checks correctness, plays a sound, then runs the correct or wrong feedback. After that it raises
 * the next-round or retry event. ActivateWrongAnswerFeedback picks a feedback event by retry count
 * and compares that count to _maxRetries to decide between retrying and moving on. OnDeinit undoes
 * the subscriptions and relies on OnInit having set _workspaceController.
 */
using System;
using System.Threading;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Directors;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Widgets.Elkonin;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.Elkonin
{
    public class ElkoninRoundController : RoundController<NoneRoundControllerData>
    {
        [SerializeField]
        private Canvas _canvasComponent;

        [SerializeField]
        private ThemedCharacterResolver _mainResolverComponent;

        [SerializeField]
        private int _maxRetries;

        [SerializeField]
        private string _seatName;

        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;

        private AnimatedCharactersService _animatedCharactersService;

        private SoundPlayInstance _roundInstructionsAudioInstance;

        private static readonly int BaseMap = Shader.PropertyToID("_BaseMap");

        private SoundConfig _wAAudioConfig;

        private ICharacterDirector _toyDirector;

        private Transform _toyRoot;

        private const string TabletHighlightPathTransform = "ToyPosition/Reposition/Tablet_Top/Tablet_Rig/Tablet/Tablet_Highlight";

        private const string ToyTabletTopPath = "ToyPosition/Reposition/Tablet_Top";

        private const string SeatsParentPathTransform = "Seats/Parent";

        private const string SeatsPathTransform = "Seats";

        private ElkoninSubstitutionWorkspaceController _workspaceController { get; set; }

        public override string GetCameraLayerForInstantiation => "Activity2DOrthographic";

        [Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider, AnimatedCharactersService animatedCharactersService)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _animatedCharactersService = animatedCharactersService;
        }

        public override async UniTask OnInit()
        {
            _canvasComponent.worldCamera = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer("Activity2DOrthographic");
            SubmitButtonView.Toggle(false);
            var newWorkSpace = await WidgetService.CreateWidgetForLayoutType("Workspace", transform);
            // If the widget is not an ElkoninSubstitutionWorkspaceController, the cast yields null
            // and the subscription on the next line throws.
            _workspaceController = newWorkSpace as ElkoninSubstitutionWorkspaceController;
            SubmitButtonView.OnSubmit += OnSubmit;
            _workspaceController!.InputChange += OnInputChanged;
            await LoadToy();
            await UniTask.Yield();
        }

        private async UniTask LoadToy()
        {
            ToggleTabletTop();
            if (_mainResolverComponent == null)
            {
                return;
            }

            await _mainResolverComponent.LoadAsset();

            // Cache the character director and root reference
            _toyDirector = _mainResolverComponent.Character;
            _toyRoot = _mainResolverComponent.transform;
            // This call comes after _toyRoot is cached, since ToggleTabletTop does nothing while
            // _toyRoot is null. The tablet top is then shown only if the workspace requires it.
            ToggleTabletTop();
            // Only the resolver component is destroyed; the loaded character and its transform
            // stay in place.
            Destroy(_mainResolverComponent);
            _mainResolverComponent = null;
            // Unity carries out Destroy later in the frame. Waiting for the end of the frame lets
            // that happen before the hierarchy is searched.
            await UniTask.WaitForEndOfFrame();
            var gate = _toyRoot.GetChild(0);

            //Move seat roots
            var currentSeatRoot = gate.Find(SeatsPathTransform).Find(_seatName);
            var seatParent = gate.Find(SeatsParentPathTransform);
            currentSeatRoot.SetParent(seatParent);
            currentSeatRoot.localPosition = Vector3.zero;
            var hl = gate.Find(TabletHighlightPathTransform);
            hl.gameObject.SetActive(true);
        }

        public override UniTask OnDeinit()
        {
            SubmitButtonView.OnSubmit -= OnSubmit;
            _workspaceController!.InputChange -= OnInputChanged;
            return UniTask.CompletedTask;
        }

        public override async UniTask OnStartRound()
        {
            SubmitButtonView.Toggle(false);
            await _workspaceController.PlayInitialVO();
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
        /// Nothing plays when the round has no prompt audio. preDelay is in milliseconds, and the
        /// token only cancels the wait for the audio to finish.
        /// </summary>
        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default, int preDelay = 0)
        {
            if (!string.IsNullOrEmpty(RuntimeData.RoundData.PromptAudio))
            {
                await UniTask.Delay(preDelay);
                var audio = await _templatesAudioService
                    .PlayAudio(RuntimeData.RoundData.PromptAudio, null, MixerGroupNames.VO)
                    .ConfigureAwait(true);
                await _templatesAudioService.WaitUntilAudioIsDone(audio, cancellationToken);
            }
        }

        private void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            // Visibility and interactivity follow the same validity result, so the button is
            // hidden and disabled together.
            var valid = _workspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(valid);
            SubmitButtonView.Toggle(valid);
        }

        private void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            var catchResult = _workspaceController.IsCorrect();
            SubmitButtonView.Toggle(false);

            _templatesAudioService.PlayAudio("SFXAnswerSubmission", null, MixerGroupNames.SFX);

            if (catchResult)
            {
                // The feedback task is not awaited here. The next-round or retry event is raised
                // from the awaiter's completion callback, once all of its delays have finished.
                OnCorrectAnswer().GetAwaiter().OnCompleted(InvokeNextRoundEvent);
                return;
            }

            OnWrongAnswer().GetAwaiter().OnCompleted(InvokeRetryCurrentRoundEvent);
        }

        private async UniTask OnCorrectAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await UniTask.Delay(1000);
            await _workspaceController.OnHighlightCorrectAnswer();
            await UniTask.Delay(1000);
            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");
            await UniTask.Delay(1000);
        }

        private async UniTask OnWrongAnswer()
        {
            // Input is blocked while the wrong answer is highlighted, then released 500 ms later,
            // before the retry event fires.
            _gameBlockEvent.RaiseEvent(true);
            await _workspaceController.OnHighlightWrongAnswer();
            await UniTask.Delay(500);
            _gameBlockEvent.RaiseEvent(false);
        }

        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            _gameBlockEvent.RaiseEvent(true);

            var retryCount = RuntimeData.RetryCount;
            var maxRetries = _maxRetries;

            // Example with _maxRetries of 2. Retry 1 plays feedback one and the prompt, and since
            // 1 is below 2 the round is retried. Retry 2 plays feedback two and skips the prompt
            // because 2 is not below 2, then moves to the next round. Any count other than 1 or 2
            // plays feedback three, with no prompt.
            if (retryCount == 1)
            {
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackOne");
                await UniTask.Delay(1000);
                await PlayPromptVO();
            }
            else if (retryCount == 2)
            {
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackTwo");
                await UniTask.Delay(1000);
                if (retryCount < maxRetries)
                {
                    await PlayPromptVO();
                }
            }
            else
            {
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackThree");
            }

            // The round moves on once the retry count reaches _maxRetries. Below that, the round
            // is retried.
            if (retryCount >= maxRetries)
            {
                NextRound();
            }
            else
            {
                await RetryRound();
            }
        }

        private void ToggleTabletTop()
        {
            if (_toyRoot != null)
            {
                // The tablet path is searched under the toy's first child. If that path is
                // missing, nothing is toggled.
                var tabletRoot = _toyRoot.GetChild(0).Find(ToyTabletTopPath);
                if (tabletRoot != null)
                {
                    tabletRoot.gameObject.SetActive(_workspaceController.IsTabletTopRequired);
                }
            }
        }
    }
}
