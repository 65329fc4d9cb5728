/*
 * Runs a word-labeling round: it attaches the canvas to the layer's overlay camera, creates the
 * workspace widget under the round view, loads the toy, and turns submissions into next-round or
 * retry events. OnInit must run before any handler, because it creates the workspace and
 * subscribes to its input changes. Each input change shows or hides the submit button. A submit
 * highlights the answer, and its completion raises the round event. Wrong-answer feedback is
 * chosen by retry count against a fixed limit of three.
 */
using System.Threading;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Widgets.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.RoundControllers.WordLabeler
{
    /// <summary>
    /// Round controller whose answer checking is handled entirely by the workspace widget.
    /// </summary>
    public class WordLabelerRoundController : RoundController<NoneRoundControllerData>
    {
        #region Editor

        [SerializeField]
        private ThemedCharacterResolver _mainResolverComponent;

        #endregion


        #region Private Members

        private AudioService.SoundPlayInstance _roundInstructionsAudioInstance;

        private WordLayoutsRoundView _roundView;
        private SoundConfig _wAAudioConfig;
        private int maxRetry = 3;

        #endregion

        #region Protected Members

        #endregion

        #region Properties

        /// <summary>
        /// Null if the created widget is not an IWorkspaceController, so the calls that follow
        /// would then throw.
        /// </summary>
        private IWorkspaceController _workspaceController { get; set; }

        public override string GetCameraLayerForInstantiation => CAMERA_LAYER;
        private bool _toyInitialized;
        #endregion

        private const string CAMERA_LAYER = "Activity2DOrthographic";

        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;

        [Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
        }

        #region IRoundController implementation

        public override async UniTask OnInit()
        {
            // Canvas
            var baseCanvas = GetComponent<Canvas>();
            // The canvas on this object renders through the overlay camera of the layer.
            Camera globalUI = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer(CAMERA_LAYER);

            baseCanvas.worldCamera = globalUI;

            // Must be found before AddWidgetsToTemplate, because the widget is parented to its
            // transform.
            _roundView = GetComponent<WordLayoutsRoundView>();
            await AddWidgetsToTemplate();

            // Raised at init and not lowered in OnInit.
            _gameBlockEvent.RaiseEvent(true);
            SubmitButtonView.OnSubmit += OnSubmit;
            SubmitButtonView.Toggle(false);

            _workspaceController.InputChange += OnInputChanged;

            await LoadToy();
            

        }

        /// <summary>
        /// Loads the toy asset and then destroys the resolver component; no director is kept here.
        /// </summary>
        private async UniTask LoadToy()
        {
            if (_toyInitialized)
                return;

            await _mainResolverComponent.LoadAsset();
            Destroy(_mainResolverComponent);
            _mainResolverComponent = null;
            _toyInitialized = true;
        }
        /// <summary>
        /// Creates the workspace widget under the round view.
        /// </summary>
        private async UniTask AddWidgetsToTemplate()
        {
            var workspaceWidgetController =
                await WidgetService.CreateWidgetForLayoutType("Workspace", _roundView.transform);
            _workspaceController = workspaceWidgetController as IWorkspaceController;
        }

        public override UniTask OnDeinit()
        {
            // Mirrors the subscriptions made in OnInit.
            SubmitButtonView.OnSubmit -= OnSubmit;
            _workspaceController.InputChange -= OnInputChanged;
            return UniTask.CompletedTask;
        }

        public override async UniTask OnStartRound()
        {
            SubmitButtonView.Toggle(false);
            // Submit stays disabled while the prompt plays.
            await PlayPromptVO(CancellationToken.None);
        }

        public override UniTask OnEndRound()
        {
            SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }

        public override UniTask OnRetryRound()
        {
            // Clears the workspace input for the retry.
            _workspaceController.OnReset();
            SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }

        #endregion

        #region Animation Methods


        private void DisplayFinalScreen()
        {
        }

        #endregion

        private void OnOutroComplete()
        {
        }

        #region Event Invokers
        private void OnInputChanged(object sender, InputChangeEventArgs e)
        {
            // The button is shown and enabled only for valid input.
            bool isInputValid = _workspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(isInputValid);
            SubmitButtonView.Toggle(isInputValid);
        }

        private void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            // The sound is not awaited, so the answer is checked while it starts. The handler
            // stays subscribed throughout.
            _templatesAudioService.PlayAudio("SFXAnswerSubmission");
            bool isCorrect = _workspaceController.IsCorrect();
            SubmitButtonView.Toggle(false);
            if (isCorrect)
            {
                // InvokeNextRoundEvent runs only after the correct-answer feedback completes.
                var correctAnswerTask = OnCorrectAnswer();
                var awaiter = correctAnswerTask.GetAwaiter();
                awaiter.OnCompleted(InvokeNextRoundEvent);
                return;
            }
            OnWrongAnswer().GetAwaiter().OnCompleted(InvokeRetryCurrentRoundEvent);
        }

        /// <summary>
        /// The 500 ms pause separates the highlight from the feedback event; the game-block event
        /// stays raised.
        /// </summary>
        private async UniTask OnCorrectAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await _workspaceController.OnHighlightCorrectAnswer();
            await UniTask.Delay(500);
            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");
        }

        private async UniTask OnWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await _workspaceController.OnHighlightWrongAnswer();
            await UniTask.Delay(500);
           
            // Unblocks input after the wrong highlight, before the retry event.
            _gameBlockEvent.RaiseEvent(false);
            
        }

        /// <summary>
        /// Retry 1 gives feedback one, retry 2 gives feedback two (maxRetries is 3), and any other
        /// count gives feedback three. Retry 3 then reaches the limit and calls NextRound.
        /// </summary>
        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            _gameBlockEvent.RaiseEvent(true);
            int retryCount = RuntimeData.RetryCount;
            int maxRetries = CalculateMaxRetries();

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
            {
                NextRound();
            }
            else
            {
                await RetryRound();
            }
        }

        /// <summary>
        /// Reads MaxRetryCount but returns 3, so the limit stays at three whatever the runtime data
        /// holds.
        /// </summary>
        private int CalculateMaxRetries()
        {
            _ = RuntimeData.MaxRetryCount;
            return 3;
        }


        #endregion
    }
}
