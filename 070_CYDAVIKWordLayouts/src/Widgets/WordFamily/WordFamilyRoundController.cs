/*
 * Runs one word family round. On init it points the canvas at the overlay camera, creates the
 * workspace widget, subscribes to that widget's events and loads the animated toy. Each round
 * start begins a workspace sub-round and then plays a narrated prompt. Every input change is
 * checked, and a complete input is scored. A correct answer moves on to the next sub-round, or on
 * the final question runs the celebration and raises the next-round event. A wrong answer raises a
 * retry, and feedback escalates with the retry count until the limit reveals the answer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.AnimatedCharacters.Directors;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.WordLayouts.Widgets.WordFamily;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily
{
    public partial class WordFamilyRoundController : RoundController<NoneRoundControllerData>
    {
        private SoundPlayInstance _roundInstructionsAudioInstance;
        [SerializeField] private Transform _widgetParent;
        private WordFamilyRoundView _roundView;

        private SoundConfig _wAAudioConfig;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        /// <summary>
        /// Set true when input handling or wrong-answer feedback begins, and set back to false
        /// where the global replay button is enabled again.
        /// </summary>
        private bool _replayButtonInSequence;

        [SerializeField] private ThemedCharacterResolver _mainResolverComponent;
        public BaseCharacterDirector _toyDirector;
        private Transform _toyRoot;
        public GameObject _celebrationReceiver;
        private bool _toysInitialized = false;

        public override string GetCameraLayerForInstantiation { get => "Activity3DPerspective"; }

        private IWorkspaceController _workspaceController { get; set; }
        /// <summary>
        /// A direct cast: it throws InvalidCastException if the created workspace is some other
        /// IWorkspaceController, and yields null while no workspace exists.
        /// </summary>
        private WordFamilyWorkspaceController _wordFamilyWorkspaceController
        {
            get { return (WordFamilyWorkspaceController)_workspaceController; }
        }

        [Inject]
        private void InjectDependencies(ITemplateCameraUtilitiesProvider cameraUtilitiesProvider)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
        }

        public override async UniTask OnInit()
        {
            _replayButtonInSequence = false;
            var canvas = GetComponent<Canvas>();
            // The canvas renders through the overlay camera stacked on the same layer that the 3D
            // tiles are moved to.
            var overlayCamera = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer("Activity3DPerspective");
            canvas.worldCamera = overlayCamera;

            _roundView = GetComponent<WordFamilyRoundView>();

            //Additional Widgets
            await AddWidgetsToTemplate();

            //Round View Setup
            base.SubmitButtonView.Toggle(false);

            
            // These subscriptions need the workspace created just above, so AddWidgetsToTemplate
            // must finish first.
            _workspaceController.InputChange += OnInputChanged;
            _wordFamilyWorkspaceController.OnCorrectAnswer += CorrectAnswerCelebration;

            // A failed toy load is logged rather than rethrown, so initialization still completes,
            // and _toyDirector keeps whatever value it already had.
            try{
            await LoadToy();
            }catch(Exception e)
            {
                Debug.LogException(e);
            }

            await UniTask.Yield();
        }

        /// <summary>
        /// Keeps the loaded character and its transform, then removes the resolver component so it
        /// does not resolve again.
        /// </summary>
        private async UniTask LoadToy()
        {
            // The field is cleared after a load, so any later call does nothing.
            if (_mainResolverComponent != null)
            {
                await _mainResolverComponent.LoadAsset();
                // The `as` cast leaves _toyDirector null if the loaded character is not a
                // BaseCharacterDirector.
                _toyDirector = _mainResolverComponent.Character as BaseCharacterDirector;
                _toyRoot = _mainResolverComponent.transform;
                Destroy(_mainResolverComponent);
                _mainResolverComponent = null;
            }
        }

        private void SetCelebrationReceiverState(bool state)
        {
            if (_celebrationReceiver != null)
            {
                _celebrationReceiver.gameObject.SetActive(state);
            }
        }

        private async UniTask AddWidgetsToTemplate()
        {
            // Creates the "Workspace" layout widget under the round view. It is kept only if it
            // implements IWorkspaceController; otherwise the field becomes null.
            var widgetController = await base.WidgetService.CreateWidgetForLayoutType("Workspace", _roundView.transform);
            _workspaceController = widgetController as IWorkspaceController;
        }

        public override UniTask OnDeinit()
        {
            _workspaceController.InputChange -= OnInputChanged;
            return UniTask.CompletedTask;
        }

        public override async UniTask OnStartRound()
        {
            //Round View Setup
            base.SubmitButtonView.Toggle(false);
            // The sub-round starts before the prompt, and the prompt reads NarratorRimeVO from the
            // workspace.
            await _wordFamilyWorkspaceController.StartNewSubRound();

            //Audio Prompt
            await PlayPromptVO(); 
        }

        /// <summary>
        /// Plays an opening line, then the workspace's rime voice-over, then a closing line, and
        /// finally the workspace's sub-round prompt. The replay button stays hidden the whole time.
        /// Cancellation is checked before each of the three clips; if it is set, the button is
        /// shown again and the rest is skipped. preDelay is in milliseconds, because this is the
        /// int overload of UniTask.Delay.
        /// </summary>
        protected override async UniTask PlayPromptVO(CancellationToken cancellationToken = default, int preDelay = 0)
        {
            GlobalReplayButtonView.Toggle(false);
            var audioSequence = new List<string>()
            {
                "WordFamiliesBuilder_Prompt_1Half",
                _wordFamilyWorkspaceController.NarratorRimeVO,
                "WordFamiliesBuilder_Family",
            };

            await UniTask.Delay(preDelay);

            foreach (var audioName in audioSequence)
            {
                if (cancellationToken.IsCancellationRequested) 
                {
                    GlobalReplayButtonView.Toggle(true);  
                    return;
                }

                var audioInstance =
                    await _templatesAudioService.PlayAudio(
                        audioName);
                
                // Each clip is awaited to its end before the next one starts, so clips never
                // overlap.
                await _templatesAudioService.WaitUntilAudioIsDone(audioInstance, cancellationToken: cancellationToken);
            }
            await _wordFamilyWorkspaceController.PlaySubRoundPrompt(cancellationToken);
            GlobalReplayButtonView.Toggle(true);
               }

        public override UniTask OnEndRound()
        {
            base.SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }

        public override UniTask OnRetryRound()
        {
            _workspaceController.OnReset();
            base.SubmitButtonView.Toggle(false);
            return UniTask.CompletedTask;
        }


        private async void OnContinueRound()
        {
            _wordFamilyWorkspaceController.OnContinueRound();
        }

        /// <summary>
        /// Runs on every workspace input change, hiding the replay button first. A valid input goes
        /// to scoring. For an invalid input, the button comes back only when the workspace also
        /// reports the drag as invalid; otherwise it stays hidden.
        /// </summary>
        private void OnInputChanged(object sender, InputChangeEventArgs e)
        {
           _replayButtonInSequence = true;
           GlobalReplayButtonView.Toggle(false);
           if (_workspaceController.IsInputValid())
            {
                // Not awaited, so the handler returns while scoring keeps running.
                OnQuestionSubmit();
            }else
            {
                if(!_wordFamilyWorkspaceController.isDragValid()){

                    GlobalReplayButtonView.Toggle(true);
                    _replayButtonInSequence = false;
                }

            }
        }

        /// <summary>
        /// Stops the inactivity timer and disables submit, then branches on correctness. A correct
        /// answer plays its feedback and then either finishes the game or advances to a new
        /// sub-round. A wrong answer is highlighted, and the retry event is raised once the
        /// highlight is done.
        /// </summary>
        private async UniTask OnQuestionSubmit()
        {
            _roundInactivity.Stop();
            var valid = _workspaceController.IsCorrect();
            SubmitButtonView.Toggle(false);
            if (valid)
            {
            await OnCorrectAnswer();
            // The next-round event is raised even if the celebration throws, because the exception
            // is caught and logged first.
            if (_wordFamilyWorkspaceController.IsFinalQuestion()) { try {await FinalCelebration();} catch (Exception e) { Debug.LogException(e); } InvokeNextRoundEvent();} // Triggering completetion of a game
            else
            {
            // The workspace is told to continue, a new sub-round is started and its prompt played,
            // and only then is replay re-enabled. The round-level lines from PlayPromptVO are not
            // replayed here.
            OnContinueRound();
            await _wordFamilyWorkspaceController.StartNewSubRound();
            await _wordFamilyWorkspaceController.PlaySubRoundPrompt();
            GlobalReplayButtonView.Toggle(true);
            _replayButtonInSequence = false;
            }
            }
            else
            {
            // ContinueWith raises the retry event only after the highlight and its 500 ms pause
            // have completed.
            await OnWrongAnswer().ContinueWith(InvokeRetryCurrentRoundEvent);
            }
            
        }

        /// <summary>
        /// Game input is blocked for the whole sequence: the highlight, a 500 ms pause and the
        /// CorrectAnswerFeedback workspace event. Input is then unblocked.
        /// </summary>
        private async UniTask OnCorrectAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await _workspaceController.OnHighlightCorrectAnswer();
            await UniTask.Delay(500);
            await _workspaceController.TriggerEvent("CorrectAnswerFeedback");
            _gameBlockEvent.RaiseEvent(false); 
        }

        /// <summary>
        /// Handles the workspace's OnCorrectAnswer event by playing the toy's CorrectAnswer
        /// sequence.
        /// </summary>
        private void CorrectAnswerCelebration(object sender, EventArgs e)
        {
            _toyDirector.ActivateSequence("CorrectAnswer");
        }

        /// <summary>
        /// Shows the celebration receiver and starts the toy's Celebrate sequence. It then checks
        /// every frame until that sequence's completion callback sets the flag, and hides the
        /// receiver afterwards.
        /// </summary>
        private async UniTask FinalCelebration()
        {
            bool toyComplete = false;
            SetCelebrationReceiverState(true);
            _toyDirector.ActivateSequence("Celebrate", () =>
            {
                toyComplete = true;
            });
            await UniTask.WaitUntil(() => toyComplete);
            SetCelebrationReceiverState(false);
        }

        private async UniTask OnWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await _workspaceController.OnHighlightWrongAnswer();
            await UniTask.Delay(500);
            _gameBlockEvent.RaiseEvent(false);
        }

        /// <summary>
        /// Picks feedback by retry count: a count of 1 plays One, a count of 2 plays Two only when
        /// the limit is above 2, and any other count plays Three. With the limit of 3, counts 1 and
        /// 2 show the replay button and retry. Count 3 equals the limit, so it plays Three, shows
        /// the correct answer and calls NextRound.
        /// </summary>
        protected override async UniTask ActivateWrongAnswerFeedback()
        {
            _replayButtonInSequence = true;
            GlobalReplayButtonView.Toggle(false);
            _gameBlockEvent.RaiseEvent(true);
            int retryCount = RuntimeData.RetryCount;
            int maxRetries = CalculateMaxRetries();

            if(retryCount == 1){
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackOne");
            }else if (retryCount == 2 && maxRetries > 2){
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackTwo");
            }
            else{
                await _workspaceController.TriggerEvent("WrongAnswerFeedbackThree");
            }

            _gameBlockEvent.RaiseEvent(false);

            if (retryCount >= maxRetries)
            {
                //If max retry for the round reached
                await ShowCorrectAnswer();
                NextRound();
            }
            else
            {
              _replayButtonInSequence = false;
              GlobalReplayButtonView.Toggle(true);
              await RetryRound();
            }
        }

        public override async UniTask ShowCorrectAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await _wordFamilyWorkspaceController.ShowCorrectAnswer();
        }
        
        /// <summary>
        /// The retry limit is the constant 3.
        /// </summary>
        private int CalculateMaxRetries()
        {
            var currentMaxRetry = RuntimeData.MaxRetryCount;
            return 3;
        }
    }
}
