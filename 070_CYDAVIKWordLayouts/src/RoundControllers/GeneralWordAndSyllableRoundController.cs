/*
 * Runs a word-or-syllable round around one workspace widget. OnInit must run first: it creates the
 * widget, blocks game input, subscribes to the submit button and to workspace input changes, and
 * adds a 2D physics raycaster on the activity camera layer. OnDeinit undoes the subscriptions and
 * raycasters. Each workspace input change shows and enables submit only while the input is valid.
 * A submit checks the answer, plays highlight feedback, then raises the next-round or retry event;
 * the retry feedback then either advances or resets the workspace, depending on the retry count.
 */
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.RoundControllers
{
    public class GeneralWordAndSyllableRoundController : RoundController<NoneRoundControllerData>
    {
        /// <summary>
        /// Parent under which OnInit creates the workspace widget.
        /// </summary>
        [SerializeField] private Transform _workspaceTransform;
        [SerializeField] private Transform _toyPropTransform;
        /// <summary>
        /// Layout name passed to WidgetService to pick which widget is created.
        /// </summary>
        private const string WorkSpaceWidgetName = "Workspace";

        private IWorkspaceController _workspaceController;
        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider;

        /// <summary>
        /// The same layer string is used to add the raycaster in OnInit and remove it in OnDeinit,
        /// so the two must stay equal.
        /// </summary>
        public override string GetCameraLayerForInstantiation => "Activity3DPerspective";

        [Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider)
        {
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
        }

        public override async UniTask OnInit()
        {
            var widget = await WidgetService.CreateWidgetForLayoutType(WorkSpaceWidgetName, _workspaceTransform);
            // The widget must implement IWorkspaceController; otherwise the cast leaves null and
            // the subscription two lines down throws.
            _workspaceController = widget as IWorkspaceController;

            // Game input starts blocked. No call in this class raises the event with false.
            _gameBlockEvent.RaiseEvent(true);
            SubmitButtonView.OnSubmit += OnSubmit;
            _workspaceController.InputChange += OnInputChange;

            // A 2D raycaster lets pointer events reach objects on this layer that carry 2D
            // colliders, such as the tile anchors' BoxCollider2D.
            _templateCameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer(GetCameraLayerForInstantiation,
                PhysicsRaycasterType.Raycaster2D);
        }

        public override UniTask OnDeinit()
        {
            SubmitButtonView.OnSubmit -= OnSubmit;
            _workspaceController.InputChange -= OnInputChange;

            // Removes every physics raycaster on the layer, not only the one OnInit added.
            _templateCameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer(GetCameraLayerForInstantiation);
            return UniTask.CompletedTask;
        }

        public override async UniTask OnStartRound()
        {
            // Submit stays disabled until OnInputChange reports valid input.
            SubmitButtonView.Toggle(false);

            await PlayPromptVO();
        }

        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default, int preDelay = 0)
        {
            // A null or empty prompt key skips both the delay and the audio, so the round starts
            // with no wait.
            if (!string.IsNullOrEmpty(RuntimeData.RoundData.PromptAudio))
            {
                await UniTask.Delay(preDelay);
                var item = await _templatesAudioService.PlayAudio(RuntimeData.RoundData.PromptAudio, group: MixerGroupNames.VO).ConfigureAwait(true);
                await _templatesAudioService.WaitUntilAudioIsDone(item, cancellationToken);
            }
        }

        public override UniTask OnEndRound()
        {
            SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }

        public override async UniTask OnRetryRound()
        {
            // The workspace reset is awaited before submit is disabled again.
            await _workspaceController.OnReset();
            SubmitButtonView.Toggle(false);
        }

        private void OnInputChange(object sender, InputChangeEventArgs e)
        {
            var isInputValid = _workspaceController.IsInputValid();
            // Visibility and enabled state both follow validity, so an invalid input hides the
            // button as well as disabling it.
            SubmitButtonView.ToggleVisibility(isInputValid);
            SubmitButtonView.Toggle(isInputValid);
        }

        private void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            _templatesAudioService.PlayAudio(GeneralSfxAudioConfig.AnswerSubmission);
            var isCorrect = _workspaceController.IsCorrect();

            // Input is blocked while the answer feedback plays.
            _gameBlockEvent.RaiseEvent(true);

            if (isCorrect)
                OnCorrectAnswer().GetAwaiter().OnCompleted(InvokeNextRoundEvent);
            else
                OnWrongAnswer().GetAwaiter().OnCompleted(InvokeRetryCurrentRoundEvent);
        }

        private async UniTask OnCorrectAnswer()
        {
            await _workspaceController.OnHighlightCorrectAnswer();
            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");
        }

        private async UniTask OnWrongAnswer()
        {
            await _workspaceController.OnHighlightWrongAnswer();
        }

        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            var retryCount = RuntimeData.RetryCount;
            var maxRetries = RuntimeData.MaxRetryCount;

            // Feedback is picked by retry count: 1 gives One, 2 gives Two, and any other value
            // gives Three. Example: MaxRetryCount 3 and RetryCount 2 plays Two and then retries;
            // RetryCount 3 plays Three and moves to the next round. NextRound is not awaited,
            // unlike RetryRound.
            if (retryCount == 1)
            {
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackOne");
            }
            else if (retryCount == 2)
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
    }
}
