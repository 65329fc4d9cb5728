/*
 * Base class for the MonoBehaviours that run one round of an activity. Zenject injects the shared
 * services; Init then wires the submit and replay buttons, converts the round's JSON into Data,
 * starts the widgets and an inactivity timer, blocks input and turns off multi-touch before
 * calling the subclass hook. StartRound, EndRound and RetryRound wrap their subclass hooks with
 * analytics, inactivity start and stop, and game-block toggling. A wrong answer bumps RetryCount
 * and plays wrong-answer feedback, which leads either to a retry or to the correct answer plus
 * NextRound. Deinit undoes Init and needs Init to have completed first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CYDAVIK.ActivityFramework;
using CYDAVIK.EventsFramework;
using CYDAVIK.MasteryAnalyticsService.Activity;
using CYDAVIK.TemplatesCommon.API.Constants;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesFeedback.API;
using CYDAVIK.TemplatesFeedback.API.Interfaces;
using CYDAVIK.TemplatesGameLogic.API.Data;
using CYDAVIK.TemplatesGameLogic.API.RoundTracker;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesGameLogic.Interfaces;
using CYDAVIK.TemplatesGameLogic.Utilities;
using CYDAVIK.TemplatesRuntimeData.API.Data;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;
using CYDAVIK.TemplatesGameLogic.API.ButtonView;
using CYDAVIK.TemplatesGameLogic.Inactivity;

namespace CYDAVIK.TemplatesGameLogic.API.RoundTemplates
{
    /// <summary>
    /// TLogicDataType is the type that the round's RoundControllerData JSON is converted into and
    /// exposed as Data.
    /// </summary>
    public abstract class RoundController<TLogicDataType> : MonoBehaviour, IRoundController
    {
        #region Fields

        protected DiContainer _diContainer;
        protected IWAFeedbackService _wafService;
        protected ICAFeedbackService _caFeedbackService;
        protected IRuntimeDataService _runtimeDataService;
        protected GameBlockEvent _gameBlockEvent;
        protected IActivityTransitionService _activityTransitionService;
        protected IBaseTemplateObjectsProvider _baseTemplateObjectsProvider;
        protected ITemplatesAudioService _templatesAudioService;
        protected ActivityEvents _activityEvents;

        protected IMasteryActivityAnalyticsService _activityAnalyticsService;
        protected RoundTrackerService _roundTrackerService;

        /// <summary>
        /// Reset to true on every Init. Once DeactivateGlobalReplayButton clears it, every
        /// replay-button toggle in this class is skipped until the next Init.
        /// </summary>
        private bool _replayButtonIsActive = true;
        
        private WidgetService _widgetService;
        protected IRoundInactivityManager _roundInactivity;

        /// <summary>
        /// True while ToggleReplayButton(false) has taken the replay button away during a sequence.
        /// HandlePauseEvent reads it on resume so that it does not unblock input in the middle of
        /// that sequence.
        /// </summary>
        protected bool _replayButtonInSequence;
        /// <summary>
        /// Holds the player's multi-touch setting from before Init forced it off, so Deinit can put
        /// it back.
        /// </summary>
        protected bool _startingMulitiTouchValue;

        #endregion
        
        #region Overrides
        
        public abstract UniTask OnInit();
        public abstract UniTask OnDeinit();
        public abstract UniTask OnStartRound();
        public abstract UniTask OnEndRound();
        public abstract UniTask OnRetryRound();
        
        /// <summary>
        /// Zenject calls this method when it injects the object. Init and every later call rely on
        /// these fields being set.
        /// </summary>
        [Inject]
        private void InjectDependencies(
            DiContainer diContainer,
            IWAFeedbackService wafService,
            ICAFeedbackService caFeedbackService,
            IRuntimeDataService runtimeDataService,
            GameBlockEvent gameBlockEvent,
            IActivityTransitionService activityTransitionService,
            IBaseTemplateObjectsProvider baseTemplateObjectsProvider,
            ITemplatesAudioService templatesAudioService,
            ActivityEvents activityEvents,
            IMasteryActivityAnalyticsService activityAnalyticsService,
            AddressableLoadingFramework.Factories.GameObjectFactory gameObjectFactory,
            RoundTrackerService roundTrackerService)
        {
            _diContainer = diContainer;
            _wafService = wafService;
            _caFeedbackService = caFeedbackService;
            _runtimeDataService = runtimeDataService;
            _gameBlockEvent = gameBlockEvent;
            _activityTransitionService = activityTransitionService;
            _baseTemplateObjectsProvider = baseTemplateObjectsProvider;
            _templatesAudioService = templatesAudioService;
            _activityEvents = activityEvents;
            _activityAnalyticsService = activityAnalyticsService;
            _roundTrackerService = roundTrackerService;
        }
        
        /// <summary>
        /// Layer name handed to the widget service when widgets are created. Subclasses override it
        /// to place widgets elsewhere.
        /// </summary>
        public virtual string GetCameraLayerForInstantiation => "ActivityCanvasOrthographic";
        /// <summary>
        /// Set by whoever drives the rounds. It is invoked when the round is solved or the feedback
        /// moves play on, and it is cleared in Deinit.
        /// </summary>
        public Action NextRound { get; set; }

        protected TemplateRuntimeData RuntimeData => _runtimeDataService.RuntimeData;
        protected TLogicDataType Data { get; private set; }
        protected ButtonView.ButtonView SubmitButtonView { get; private set; }
        protected ButtonView.ButtonView GlobalReplayButtonView { get; private set; }
        protected IWidgetService WidgetService => _widgetService;
        
        #endregion

        #region Public
        
        /// <summary>
        /// Data is deserialized before OnInit, so the subclass already sees it. Raising the game
        /// block here keeps input locked until StartRound releases it.
        /// </summary>
        public async UniTask Init()
        {
            InitSubmitButton();
            InitGlobalReplayButton();

            _replayButtonIsActive = true;
            _replayButtonInSequence = false;
            
            DeserializeRoundData();
            _activityEvents.PauseEvent?.Register(HandlePauseEvent);
            await InitWidgetService();
            _gameBlockEvent.RaiseEvent(true);
            
            InitRoundInactivityTimer();
            _startingMulitiTouchValue = Input.multiTouchEnabled;
            Input.multiTouchEnabled = false;
            await OnInit();
        }

        private void InitSubmitButton()
        {
            if (_baseTemplateObjectsProvider.SubmitButton == null) { return; }
            SubmitButtonView = _baseTemplateObjectsProvider.SubmitButton.GetComponent<ButtonView.ButtonView>();
            if (SubmitButtonView == null) { return; }
            // Removing the handler before adding it keeps a single subscription if Init runs again
            // on the same button.
            SubmitButtonView.OnSubmit -= OnRoundControllerSubmit;
            SubmitButtonView.OnSubmit += OnRoundControllerSubmit;
        }
        
        private void InitGlobalReplayButton()
        {
            if (_baseTemplateObjectsProvider.GlobalReplayButton == null) { return; }
            GlobalReplayButtonView = _baseTemplateObjectsProvider.GlobalReplayButton.GetComponent<ButtonView.ButtonView>();
            if (GlobalReplayButtonView == null) { return; }
            GlobalReplayButtonView.OnSubmit -= OnGlobalReplayPress;
            GlobalReplayButtonView.OnSubmit += OnGlobalReplayPress;
        }

        protected void DeactivateGlobalReplayButton() => _replayButtonIsActive = false;
        
        private void DeserializeRoundData()
        {
            // With no controller data, Data becomes the default of TLogicDataType, which is null
            // for reference types.
            if (_runtimeDataService.RuntimeData.RoundData.RoundControllerData == null)
            {
                Data = default;
                return;
            }
            
            try
            {
                Data = _runtimeDataService.RuntimeData.RoundData.RoundControllerData.ToObject<TLogicDataType>();
            }
            catch (Exception e)
            {
                // On failure only an error is logged. Data keeps its previous value, which is the
                // default on a first Init.
                Debug.LogErrorFormat("<color=white>Deserialization of LogicControllerData string failed. Exception was</color> {0}", e.Message);
            }
        }

        private async UniTask InitWidgetService()
        {
            _widgetService = _diContainer.Instantiate<WidgetService>();
            await _widgetService.Initialize(_runtimeDataService.RuntimeData.RoundData.Widgets, GetCameraLayerForInstantiation);
        }
        
        private void InitRoundInactivityTimer()
        {
            // A new manager is built on every Init. Its single action replays the prompt when the
            // player is idle.
            _roundInactivity = new DefaultRoundInactivityManager();

            var actions = new List<InactivityAction>
            {
                new (OnRoundInactivityTrigger)
            };
            
            _roundInactivity.Init(actions, true);
        }
        
        /// <summary>
        /// Deinit reverses Init in roughly the same order. _widgetService is used without a null
        /// check, so Init must have finished before this runs.
        /// </summary>
        public async UniTask Deinit()
        {
            //unregister any events here
            if (SubmitButtonView != null)
            {
                SubmitButtonView.OnSubmit -= OnRoundControllerSubmit;
            }
            if (GlobalReplayButtonView != null)
            {
                GlobalReplayButtonView.OnSubmit -= OnGlobalReplayPress;
            }
            NextRound = null;
            _activityEvents.PauseEvent?.DeRegister(HandlePauseEvent);
            Input.multiTouchEnabled = _startingMulitiTouchValue;

            await _widgetService.DeInitialize();
            _widgetService = null;
            
            _roundInactivity?.Dispose();
            _roundInactivity = null;

            await OnDeinit();
        }
        
        public async UniTask StartRound()
        {
            // Start analytics go out before the subclass sets the round up. The round number comes
            // from the tracker's playable-round count.
            DispatchRoundEventIfValid(() =>
            {
                int roundNumber = _roundTrackerService.GetPlayableRound();
                const string gameMode = "review";
                // The name comes from the concrete type, so a subclass named MatchRound reports
                // "round_name_MatchRound". The game mode is always "review".
                string roundName = $"round_name_{GetType().Name}";

                _activityAnalyticsService.DispatchRoundStartAnalyticsEvent(roundNumber, gameMode, roundName);

                // Each round reports one question numbered 0 with empty answer and content fields.
                const int itemNumber = 0;
                const string itemCorrectAnswers = "";
                const string itemSelectedAnswers = "";
                const string itemContentValue = "";
                const string itemContentValueType = "";
                string[] itemAssetList = Array.Empty<string>();

                _activityAnalyticsService.DispatchQuestionStartAnalyticsEvent(
                    itemNumber,
                    itemCorrectAnswers,
                    itemSelectedAnswers,
                    itemContentValue,
                    itemContentValueType,
                    itemAssetList);
            });

            await OnStartRound();
            _roundInactivity?.Start();
            // Input is unblocked only after OnStartRound completes, so the player cannot act while
            // the round is still being built.
            _gameBlockEvent.RaiseEvent(false);
            if (_replayButtonIsActive)
            {
                GlobalReplayButtonView?.Toggle(true);
                GlobalReplayButtonView?.ToggleVisibility(true);
            }
        }

        public async UniTask EndRound()
        {
            // The subclass finishes first, then the idle prompt is stopped. Question-end is sent
            // before round-end.
            await OnEndRound();
            _roundInactivity?.Stop();

            DispatchRoundEventIfValid(() =>
            {
                _activityAnalyticsService.DispatchQuestionEndAnalyticsEvent();
                _activityAnalyticsService.DispatchRoundEndAnalyticsEvent();
            });
        }
        
        public async UniTask RetryRound()
        {
            // Input is released and the inactivity timer is held off while OnRetryRound resets the
            // round. This stops an idle prompt from firing mid-reset.
            _gameBlockEvent.RaiseEvent(false);
            _roundInactivity?.Stop();
            await OnRetryRound();
            _roundInactivity?.Start();
        }
        
        /// <summary>
        /// By default this does nothing. Subclasses override it to reveal the answer before
        /// ActivateWrongAnswerFeedback moves to the next round.
        /// </summary>
        public virtual async UniTask ShowCorrectAnswer()
        {
            await UniTask.CompletedTask;
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        #endregion

        #region Templates
        
        /// <summary>
        /// This is the correct-answer path, scored 1. Attempt count and hint level both equal the
        /// misses so far; a round solved after one wrong answer reports 1 for each.
        /// </summary>
        protected void InvokeNextRoundEvent()
        {
            DispatchRoundEventIfValid(() =>
            {
                const int score = 1;
                DispatchActivityScoringEvent(score);

                const string feedbackText = "correct_answer_feedback";
                _activityAnalyticsService.DispatchFeedbackAnalyticsEvent(
                    RuntimeData.RetryCount,
                    feedbackText);
            });

            if (_replayButtonIsActive)
            {
                GlobalReplayButtonView?.ToggleVisibility(false);
            }
            NextRound?.Invoke();
        }

        /// <summary>
        /// Being async void, this returns to its caller at the first await, before the feedback has
        /// played.
        /// </summary>
        protected async void InvokeRetryCurrentRoundEvent()
        {
            _roundInactivity?.Stop();

            DispatchRoundEventIfValid(() =>
            {
                const int score = 0;
                DispatchActivityScoringEvent(score);

                const string feedbackText = "hint";
                _activityAnalyticsService.DispatchFeedbackAnalyticsEvent(
                    RuntimeData.RetryCount,
                    feedbackText);

                _activityAnalyticsService.DispatchHintAnalyticsEvent(
                    RuntimeData.RetryCount,
                    "");
            });

            // The increment comes after the analytics, so those events report the count before
            // this miss. It comes before the feedback, so a first miss is scored at attempt 0 but
            // plays feedback type 1.
            RuntimeData.RetryCount++;

            Debug.LogFormat("Round Controller: Wrong Answer Detected! Retry Count = <color=lime>{0}</color>",
                RuntimeData.RetryCount);
            await ActivateWrongAnswerFeedback();
            if (_replayButtonIsActive)
            {
                ToggleReplayButton(true);
            }
        }

        private void DispatchActivityScoringEvent(int score)
        {
            // Attempt count and hint level are both taken from RetryCount.
            int attemptCount = RuntimeData.RetryCount;
            string contentValue = RuntimeData.RoundData.ContentValue;
            int hintLevel = RuntimeData.RetryCount;

            _activityAnalyticsService.DispatchActivityScoringAnalyticsEvent(
                attemptCount,
                score,
                contentValue,
                hintLevel);
        }

        protected virtual async UniTask ActivateWrongAnswerFeedback()
        {
            // RetryCount selects the feedback type, so each further miss plays the next type.
            int wafType = RuntimeData.RetryCount;
            var wafRetryResult = await _wafService.PlayWAF(RuntimeData.RoundData.WAFData, wafType, false);
            // When the feedback says to move on (hints used up), the correct answer is shown and
            // play moves to the next round instead of retrying.
            if (wafRetryResult == WAFActionType.NextRound)
            {
                await ShowCorrectAnswer();
                // NextRound is called without a null check here, unlike in InvokeNextRoundEvent.
                NextRound.Invoke();
            }
            else
            {
                await RetryRound();
            }
        }

        protected virtual async UniTask PlayPromptVO(
            CancellationToken cancellationToken = default,
            int preDelay = 0)
        {
            // Rounds without prompt audio skip the delay and playback entirely.
            if (string.IsNullOrEmpty(RuntimeData.RoundData.PromptAudio)) { return; }

            // preDelay is in milliseconds. The inactivity trigger passes its own delay through
            // here.
            await UniTask.Delay(preDelay);
            var handle = await _templatesAudioService.PlayAudio(
                RuntimeData.RoundData.PromptAudio,
                group: AudioSettingsConstants.AudioMixerVoGroupName);
            // The token is handed to the wait, so it can stop the wait but not the start of
            // playback.
            await _templatesAudioService.WaitUntilAudioIsDone(handle, cancellationToken);
        }
        
        #endregion

        #region Private

        /// <summary>
        /// Submit locks input, hides the submit button and stops the idle prompt. Hiding the replay
        /// button through ToggleReplayButton marks a sequence, so a pause and resume will not
        /// unblock input.
        /// </summary>
        private void OnRoundControllerSubmit(object sender, ButtonEventArgs eventArgs)
        {
            _gameBlockEvent.RaiseEvent(true);
            SubmitButtonView?.Toggle(false);
            SubmitButtonView?.ToggleVisibility(false);
            _roundInactivity?.Stop();
            if (_replayButtonIsActive)
            {
                ToggleReplayButton(false);
            }
        }

        protected virtual void OnGlobalReplayPress(object sender, ButtonEventArgs eventArgs)
        {
            // The returned task is dropped, so the handler returns while the prompt is still
            // playing.
            GlobalReplayAction();
        }

        protected virtual async UniTask GlobalReplayAction()
        {
            // The submit state is captured before the button is disabled, so it is re-enabled
            // afterwards only if it was enabled when replay was pressed.
            var submitIsActive = SubmitButtonView != null && SubmitButtonView.isActiveAndEnabled;
            _roundInactivity?.Stop();
            
            _gameBlockEvent.RaiseEvent(true);
            SubmitButtonView?.Toggle(false);

            if (_replayButtonIsActive)
            {
                ToggleReplayButton(false);
            }

            // Input stays blocked and the replay button stays off for the whole prompt, then both
            // are restored.
            await PlayPromptVO();
            
            _gameBlockEvent.RaiseEvent(false);
            if (_replayButtonIsActive)
            {
                ToggleReplayButton(true);
            }
            
            if (submitIsActive)
            {
                SubmitButtonView.Toggle(true);
            }
            _roundInactivity?.Start();
        }

        private void OnRoundInactivityTrigger(object[] args)
        {
            // The inactivity manager is expected to pass a CancellationToken first and an int
            // delay second. Any other shape fails these casts.
            CancellationToken token = (CancellationToken)args[0];
            int otherDelay = (int)args[1];
            PlayPromptVO(token, otherDelay).Forget();
        }

        protected virtual void ToggleReplayButton(bool activate)
        {
            GlobalReplayButtonView?.Toggle(activate);
            // The sequence flag is always the opposite of the requested state. Turning the button
            // off marks a running sequence, and turning it on ends it.
            _replayButtonInSequence = !activate;
        }

        protected virtual void HandlePauseEvent(bool pause)
        {
            // Pausing blocks input, disables replay and stops the idle timer.
            if (pause)
            {
                _gameBlockEvent.RaiseEvent(true);
                if (_replayButtonIsActive)
                {
                    GlobalReplayButtonView?.Toggle(false);
                }
                _roundInactivity?.Stop();
            }
            else
            {
                if (!_replayButtonInSequence)
                {
                    _gameBlockEvent.RaiseEvent(false);
                    if (_replayButtonIsActive)
                    {
                        GlobalReplayButtonView?.Toggle(true);
                    }
                }
                // On resume the idle timer is started whether or not it was running before the
                // pause.
                _roundInactivity?.Start();
            }
        }
        
        private void DispatchRoundEventIfValid(Action roundEvent)
        {
            // Analytics are sent only for rounds whose controller type RoundUtilities reports as
            // playable. Other rounds still run the same gameplay steps.
            if (RoundUtilities.IsPlayableRound(_runtimeDataService.RuntimeData.RoundData.RoundControllerType))
            {
                roundEvent.Invoke();
            }
        }

        /// <summary>
        /// By default this returns empty validation data and ignores the token. Subclasses override
        /// it to validate their own round data.
        /// </summary>
        public virtual ActivityValidationData GetRoundValidationData(JToken data)
        {
            return new ActivityValidationData();
        }

        #endregion
    }
}
