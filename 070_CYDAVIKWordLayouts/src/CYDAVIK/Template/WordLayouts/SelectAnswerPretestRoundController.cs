/*
 * Runs one round of a word-layout template. OnInit points the canvas at the overlay camera for
 * this controller's layer, loads the character asset, creates the Workspace widget, and subscribes
 * to submit and input-change events; OnDeinit removes these subscriptions. The submit button is
 * enabled only while the workspace reports valid input. On submit, the workspace judges the
 * answer: a correct answer plays a highlight and feedback, then raises the next-round event, while
 * a wrong answer plays a highlight, then raises the retry event. Game input is blocked through
 * _gameBlockEvent while these sequences play.
 */
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.EventsFramework;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

namespace CYDAVIK.Template.WordLayouts
{
    public class SelectAnswerPretestRoundController : RoundController<NoneRoundControllerData>
    {
        public override string GetCameraLayerForInstantiation => "Activity3DPerspective";

        [SerializeField]
        private Transform _widgetParent;

        [SerializeField] private ThemedCharacterResolver _mainResolverComponent;
        private IWorkspaceController _workspaceController { get; set; }

        private WordLayoutsRoundView _roundView;

        private AudioService.SoundConfig _wAAudioConfig;

        private SoundPlayInstance _roundInstructionsAudioInstance;

        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;

        private AnimatedCharactersService _animatedCharactersService;

        [Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider, AnimatedCharactersService animatedCharactersService)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _animatedCharactersService = animatedCharactersService;
        }

        /// <summary>
        /// The order matters: _roundView must be set before AddWidgetsToTemplate parents the widget
        /// under it, and the InputChange subscription needs _workspaceController, which that call
        /// assigns.
        /// </summary>
        public override async UniTask OnInit()
        {
            var canvas = GetComponent<Canvas>();
            var cameraStackOverlay = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer(GetCameraLayerForInstantiation);

            canvas.worldCamera = cameraStackOverlay;

            await LoadToy();

            _roundView = GetComponent<WordLayoutsRoundView>();

            await AddWidgetsToTemplate();

            SubmitButtonView.OnSubmit += OnSubmit;
            SubmitButtonView.Toggle(false);
            _workspaceController.InputChange += OnInputChanged;

            await UniTask.Yield();
        }

        /// <summary>
        /// The resolver loads once, then its component is destroyed and the field cleared, so a
        /// later call does nothing.
        /// </summary>
        private async UniTask LoadToy()
        {
            if (_mainResolverComponent != null)
            {
                await _mainResolverComponent.LoadAsset();
                Destroy(_mainResolverComponent);
                _mainResolverComponent = null;
            }
        }

        private async UniTask AddWidgetsToTemplate()
        {
            var workspaceWidgetController = await WidgetService.CreateWidgetForLayoutType("Workspace", _roundView.transform);
            // The widget must implement IWorkspaceController, or the field stays null and the
            // later InputChange subscription fails.
            _workspaceController = workspaceWidgetController as IWorkspaceController;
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

        private void DisplayFinalScreen()
        {
        }

        private void OnOutroComplete()
        {
            
        }

        /// <summary>
        /// Both visibility and interactivity follow the same validity check, so the button is
        /// hidden and disabled together.
        /// </summary>
        private void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            bool isInputValid = _workspaceController.IsInputValid();

            SubmitButtonView.ToggleVisibility(isInputValid);
            SubmitButtonView.Toggle(isInputValid);
        }

        private void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            _templatesAudioService.PlayAudio("SFXAnswerSubmission", null, MixerGroupNames.SFX);
            bool isCorrect = _workspaceController.IsCorrect();

            SubmitButtonView.Toggle(false);

            // OnSubmit does not await; the next-round or retry event runs as a continuation once
            // the feedback task completes.
            if (isCorrect) OnCorrectAnswer().GetAwaiter().OnCompleted(InvokeNextRoundEvent);
            else OnWrongAnswer().GetAwaiter().OnCompleted(InvokeRetryCurrentRoundEvent);
        }

        private async UniTask OnCorrectAnswer()
        {
            // On a correct answer input is blocked while the highlight and feedback play and
            // unblocked afterwards.
            _gameBlockEvent.RaiseEvent(true);

            await _workspaceController.OnHighlightCorrectAnswer();

            // Half a second passes between the answer highlight and the feedback event.
            await UniTask.Delay(500);

            // Trigger feedback
            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");

            _gameBlockEvent.RaiseEvent(false);
        }

        private async UniTask OnWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);

            await _workspaceController.OnHighlightWrongAnswer();

            await UniTask.Delay(500);

            _gameBlockEvent.RaiseEvent(false);
        }

        private int maxRetry = 3;

        /// <summary>
        /// Plays the wrong-answer feedback with input blocked, then compares the runtime retry
        /// count with the maximum. With the maximum at 1, a count of 0 retries the round, and a
        /// count of 1 moves to the next round.
        /// </summary>
        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            _gameBlockEvent.RaiseEvent(true);

            int retryCount = RuntimeData.RetryCount;
            int maxRetries = CalculateMaxRetries();

            // Trigger feedback
            await _workspaceController.TriggerEvent("WrongAnswerFeedbackOne");

            _gameBlockEvent.RaiseEvent(false);

            if (retryCount >= maxRetries)
            {
                NextRound.Invoke();
            }
            else
            {
                await base.RetryRound();
            }
        }

        /// <summary>
        /// A fixed limit of one retry.
        /// </summary>
        private int CalculateMaxRetries()
        {
            return 1;
        }
    }
}
