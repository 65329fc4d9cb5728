/*
 * Runs a 2D word-layout round with the same lifecycle as the labeler: it sets up the camera and
 * workspace widget, loads the toy, and maps submissions to next-round or retry events. OnInit must
 * come first, because it creates the workspace and subscribes to its input changes. A submit
 * raises the game-block event and then chains the highlight feedback to the round event. The
 * feedback helpers and the retry handling do not touch the block event. Retries are capped at a
 * fixed three.
 */
using System.Threading;
using CYDAVIK.AnimatedCharacters.Resolvers;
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
    /// Round controller that hands answer validation and feedback to the workspace widget.
    /// </summary>
    public class WordLayout2DRoundController : RoundController<NoneRoundControllerData>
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
        /// Assigned in AddWidgetsToTemplate; null for a widget of another type.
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
            // The canvas on this object draws with the overlay camera of this layer.
            Camera globalUI = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer(CAMERA_LAYER);

            baseCanvas.worldCamera = globalUI;

            // Needed before AddWidgetsToTemplate, which parents the widget to its transform.
            _roundView = GetComponent<WordLayoutsRoundView>();
            await AddWidgetsToTemplate();


            // Paired with the unsubscribe in OnDeinit; the handler stays attached across retries.
            SubmitButtonView.OnSubmit += OnSubmit;
            SubmitButtonView.Toggle(false);

            _workspaceController.InputChange += OnInputChanged;

            await LoadToy();
            

        }

        /// <summary>
        /// Loads the toy asset and destroys the resolver component; the flag makes repeat calls
        /// return early.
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
        /// Builds the workspace widget as a child of the round view.
        /// </summary>
        private async UniTask AddWidgetsToTemplate()
        {
            var workspaceWidgetController =
                await WidgetService.CreateWidgetForLayoutType("Workspace", _roundView.transform);
            _workspaceController = workspaceWidgetController as IWorkspaceController;
        }

        public override UniTask OnDeinit()
        {
            // Removes the handlers added in OnInit.
            SubmitButtonView.OnSubmit -= OnSubmit;
            _workspaceController.InputChange -= OnInputChanged;
            return UniTask.CompletedTask;
        }

        public override async UniTask OnStartRound()
        {
            // Submit starts disabled; valid input enables it later.
            SubmitButtonView.Toggle(false);
            await PlayPromptVO(CancellationToken.None);
        }

        public override UniTask OnEndRound()
        {
            SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }

        public override UniTask OnRetryRound()
        {
            // Resets the workspace before the retry.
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
            // Visibility and interactivity both follow the validity check.
            bool isInputValid = _workspaceController.IsInputValid();
            SubmitButtonView.ToggleVisibility(isInputValid);
            SubmitButtonView.Toggle(isInputValid);
        }

        private void OnSubmit(object sender, ButtonEventArgs eventArgs)
        {
            // Raises the game-block event at submit; nothing in this class lowers it.
            _gameBlockEvent.RaiseEvent(true);
            // Not awaited, so the answer is checked while the sound starts.
            _templatesAudioService.PlayAudio("SFXAnswerSubmission");
            bool isCorrect = _workspaceController.IsCorrect();
            SubmitButtonView.Toggle(false);
            if (isCorrect)
            {
                var correctAnswerTask = OnCorrectAnswer();
                var awaiter = correctAnswerTask.GetAwaiter();

                // The next-round event fires after the correct-answer feedback finishes.
                awaiter.OnCompleted(InvokeNextRoundEvent);
            }

            else
            {
                OnWrongAnswer().GetAwaiter().OnCompleted(InvokeRetryCurrentRoundEvent);
            }
            // Logs the retry count as it stands at submit time, before any retry event runs.
            Debug.Log(RuntimeData.RetryCount);
        }

        private async UniTask OnCorrectAnswer()
        {
            await _workspaceController.OnHighlightCorrectAnswer();
            // The 500 ms pause sits between the highlight and the correct-answer feedback event.
            await UniTask.Delay(500);
            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");
        }

        private async UniTask OnWrongAnswer()
        {
            await _workspaceController.OnHighlightWrongAnswer();
            // Holds the wrong highlight for 500 ms before the retry event fires.
            await UniTask.Delay(500);
        }

        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            int retryCount = RuntimeData.RetryCount;
            int maxRetries = CalculateMaxRetries();

            // Retry 1 gives feedback one, retry 2 gives feedback two, and any other count gives
            // feedback three. With the limit of 3, retry 3 moves to the next round and lower
            // counts retry.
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
        /// Reads MaxRetryCount but returns 3, so the retry limit stays at three.
        /// </summary>
        private int CalculateMaxRetries()
        {
            _ = RuntimeData.MaxRetryCount;
            return 3;
        }


        #endregion
    }
}
