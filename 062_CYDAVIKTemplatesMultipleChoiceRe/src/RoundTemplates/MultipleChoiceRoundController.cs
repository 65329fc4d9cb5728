/*
 * Runs one multiple-choice round on top of RoundController. It creates the workspace widget and
 * plays the prompt voice-over. The submit button is enabled only while the workspace reports valid
 * input, and on submit the answer is graded and feedback plays through named workspace triggers.
 * Game input is blocked through _gameBlockEvent while feedback or a reset runs. A pause flag set
 * by HandlePauseEvent is polled before feedback and prompt audio. Prompt interruption and a custom
 * retry limit are used only when the workspace also implements IMultipleChoiceWidgetController.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesMultipleChoiceReading.Globals;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates
{
    public class MultipleChoiceRoundController : RoundController<MultipleChoiceRoundData>
    {
        private const string WorkSpaceWidgetName = "Workspace";
        private const int HalfSecondDelay = 500;
        private const int WrongAnswerFeedbackThreeThreshold = 2;

        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider;

        /// <summary>
        /// Set in OnInit from the created widget; the other methods read it, so OnInit must run
        /// first.
        /// </summary>
        private IWorkspaceController WorkspaceController { get; set; }

        [SerializeField] private Transform _workspaceTransform;
        /// <summary>
        /// The same widget as WorkspaceController, cast to the richer interface; it is null when
        /// the widget does not implement it, and each use checks for that.
        /// </summary>
        private IMultipleChoiceWidgetController _multipleChoiceWidgetController;

        /// <summary>
        /// The last prompt sound started by PlayPromptVO, kept so the interrupt callback can stop
        /// it.
        /// </summary>
        private SoundPlayInstance _promptAudioSoundInstance;

        private bool _isPaused;

        public override string GetCameraLayerForInstantiation => "Activity3DPerspective";

        [Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider)
        {
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
        }

        public override async UniTask OnInit()
        {
            // The widget is created under the serialized workspace transform; the as-cast yields
            // null if the widget is not a workspace controller.
            var widget = await base.WidgetService.CreateWidgetForLayoutType(WorkSpaceWidgetName, _workspaceTransform);
            WorkspaceController = widget as IWorkspaceController;

            _gameBlockEvent.RaiseEvent(true);

            _multipleChoiceWidgetController = WorkspaceController as IMultipleChoiceWidgetController;
            if (_multipleChoiceWidgetController != null)
            {
                _multipleChoiceWidgetController.InteruptPromptVOEvent += InteruptPromptVoEventCallback;
            }
            
            SubmitButtonView.OnSubmit += OnSubmit;
            WorkspaceController.InputChange += OnInputChange;

            // A 3D physics raycaster on this layer's camera lets pointer events reach colliders on
            // the 3D items.
            _templateCameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer(GetCameraLayerForInstantiation,
                PhysicsRaycasterType.Raycaster3D);
        }

        /// <summary>
        /// Undoes the subscriptions and the raycaster added in OnInit; it needs OnInit to have run,
        /// because it uses WorkspaceController.
        /// </summary>
        public override UniTask OnDeinit()
        {
            if (_multipleChoiceWidgetController != null)
            {
                _multipleChoiceWidgetController.InteruptPromptVOEvent -= InteruptPromptVoEventCallback;
            }

            SubmitButtonView.OnSubmit -= OnSubmit;
            WorkspaceController.InputChange -= OnInputChange;

            _templateCameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer(GetCameraLayerForInstantiation);

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// The widget's own start step finishes first, then submit is disabled, and the round start
        /// completes only when the prompt audio ends.
        /// </summary>
        public override async UniTask OnStartRound()
        {
            if (_multipleChoiceWidgetController != null)
            {
                await _multipleChoiceWidgetController.OnStartRound();
            }

            SubmitButtonView.Toggle(false);

            await PlayPromptVO();
        }

        public override UniTask OnEndRound()
        {
            SubmitButtonView.Toggle(false);

            return UniTask.CompletedTask;
        }

        public override async UniTask OnRetryRound()
        {
            _gameBlockEvent.RaiseEvent(true);

            await WorkspaceController.OnReset();

            SubmitButtonView.Toggle(false);
            // The prompt is started without an await, so input is unblocked at once while the
            // prompt is still playing.
            PlayPromptVO();

            _gameBlockEvent.RaiseEvent(false);
        }

        public override async UniTask ShowCorrectAnswer()
        {
            await WorkspaceController.ShowCorrectAnswer();
            // Keeps the revealed answer on screen for half a second before returning.
            await UniTask.Delay(HalfSecondDelay);
        }

        /// <summary>
        /// Runs on each workspace input change; submit is shown and enabled exactly when the input
        /// is valid, and hidden and disabled otherwise.
        /// </summary>
        private void OnInputChange(object sender, InputChangeEventArgs e)
        {
            var isValid = WorkspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(isValid);
            SubmitButtonView.Toggle(isValid);
        }

        private void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            var isCorrect = WorkspaceController.IsCorrect();

            _gameBlockEvent.RaiseEvent(true);

            if (isCorrect)
            {
                // The feedback task is not awaited here; its completion callback raises the
                // next-round event, or the retry event for a wrong answer, only after
                // highlighting, the delay and any pause have finished.
                OnCorrectAnswer().GetAwaiter().OnCompleted(InvokeNextRoundEvent);
            }
            else
            {
                OnWrongAnswer().GetAwaiter().OnCompleted(InvokeRetryCurrentRoundEvent);
            }
        }

        private async UniTask OnCorrectAnswer()
        {
            await WorkspaceController.OnHighlightCorrectAnswer();

            await UniTask.Delay(HalfSecondDelay);

            await WaitUntilUnPaused();

            await WorkspaceController.TriggerEvent(MultipleChoiceRoundControllerTriggers.CorrectAnswerFeedbackTriggerName);
        }

        /// <summary>
        /// No feedback trigger fires here; the wrong-answer triggers are fired in
        /// ActivateWrongAnswerFeedback.
        /// </summary>
        private async UniTask OnWrongAnswer()
        {
            await WorkspaceController.OnHighlightWrongAnswer();
            await UniTask.Delay(HalfSecondDelay);
            await WaitUntilUnPaused();
        }

        /// <summary>
        /// Chooses the feedback level from the retry count, then retries or moves on. With
        /// maxRetries 3, a count of 1 fires One and retries, 2 fires Two and retries, and 3 fires
        /// Three and moves to the next round. With maxRetries 2, the second try fails the check 2
        /// &gt; 2, so it fires Three, and because 2 &gt;= 2 it moves on.
        /// </summary>
        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            var retryCount = RuntimeData.RetryCount;
            var maxRetries = CalculateMaxRetries();

            if (retryCount == 1)
            {
                await WorkspaceController.TriggerEvent(MultipleChoiceRoundControllerTriggers
                    .WrongAnswerFeedbackOneTriggerName);
            }
            else if (retryCount == 2 && maxRetries > 2)
            {
                await WorkspaceController.TriggerEvent(MultipleChoiceRoundControllerTriggers
                    .WrongAnswerFeedbackTwoTriggerName);
            }
            else
            {
                await WorkspaceController.TriggerEvent(MultipleChoiceRoundControllerTriggers
                    .WrongAnswerFeedbackThreeTriggerName);
            }

            if (_multipleChoiceWidgetController != null)
            {
                _multipleChoiceWidgetController.ResetHighlightAnimations();
            }

            await WaitUntilUnPaused();

            if (retryCount >= maxRetries)
            {
                NextRound();
            }
            else
            {
                await RetryRound();
            }
        }

        /// <summary>
        /// When the widget offers a value, that value replaces RuntimeData.MaxRetryCount entirely.
        /// </summary>
        private int CalculateMaxRetries()
        {
            var retries = RuntimeData.MaxRetryCount;

            if (_multipleChoiceWidgetController != null)
            {
                retries = _multipleChoiceWidgetController.GetMaxRetries;
            }

            return retries;
        }

        /// <summary>
        /// Does nothing when the round has no prompt audio. Otherwise it waits preDelay ms and any
        /// pause, then plays the clip from the round's addressable label on the VO group with
        /// Restart handling. It stores the instance before waiting for the clip to end or the token
        /// to cancel.
        /// </summary>
        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default, int preDelay = 0)
        {
            if (!string.IsNullOrEmpty(RuntimeData.RoundData.PromptAudio))
            {
                await UniTask.Delay(preDelay);
                await WaitUntilUnPaused();
                _promptAudioSoundInstance = await _templatesAudioService.PlayAudio(RuntimeData.RoundData.PromptAudio,
                    new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel },
                    MixerGroupNames.VO, MultiPlayHandlingType.Restart);
                await _templatesAudioService.WaitUntilAudioIsDone(_promptAudioSoundInstance, cancellationToken);
            }
        }

        private void InteruptPromptVoEventCallback()
        {
            _promptAudioSoundInstance?.Stop();
        }

        protected override void HandlePauseEvent(bool pause)
        {
            _isPaused = pause;
            base.HandlePauseEvent(pause);
        }

        /// <summary>
        /// Polls once per end of frame and returns at once when the round is not paused.
        /// </summary>
        private async UniTask WaitUntilUnPaused()
        {
            while (_isPaused)
            {
                await UniTask.WaitForEndOfFrame();
            }
        }
    }
}
