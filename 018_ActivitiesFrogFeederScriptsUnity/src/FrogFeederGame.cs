/*
 * Runs the activity's round and question loop. Initialize wires the model, round controllers, UI
 * and input states; StartFirstRound plays the intro timeline; and each question presents its
 * prompts and flies with voice-over before enabling fly selection. A fly click records a choice,
 * the checkmark confirms it through the model, and the model's correct or wrong answer events
 * drive the feedback. A correct answer moves to the next question, or after a round's last
 * question plays the lily pad chain sequence and rotates the board to the next round. Two
 * cancellation sources are shared: one stops instruction playback, the other restarts an
 * inactivity nudge timer.
 */
using System;
using System.Threading;
using Activities.FrogFeeder.Scripts.Core;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class FrogFeederGame : MonoBehaviour
    {
        [SerializeField] private FrogFeederUiController _uiController;
        [SerializeField] private FrogFeederSfxPlayer _sfxPlayer;
        [SerializeField] private Transform _gameboardTransform;
        [SerializeField] private FrogFeederAnimations _animations;
        [SerializeField] private PlayableDirector _introTimeline;
        [SerializeField] private FrogFeederCameraController _cameraController;

        private FrogFeederInput _input;
        private FrogFeederCoreModel _model;
        /// <summary>
        /// Indexed by the model's CurrentDefaultRoundIndex, so the array holds one controller per
        /// default round, in round order.
        /// </summary>
        [SerializeField] private RoundController[] _roundControllers;
        private FrogFeederAnswerSelectInputState _answerSelectInputState;
        private FrogFeederPausedInputState _pausedInputState;
        private const float _degreesPerSecond = 30;
        private const float _degreesToRotate = 60;
        private const int _promptFliesDelayMs = 500;
        private const int _voPauseDelayMs = 200;
        /// <summary>
        /// The first nudge comes after 10 s of inactivity. Once any nudge has been given, later
        /// nudges wait 30 s.
        /// </summary>
        private const int _initialInactiveTimeLimitMs = 10000;
        private const int _subsequentInactiveTimeLimitMs = 30000;
        private const int _bugBlinkDurationMs = 300;
        private const int _openLilyPadsBufferMs = 300;
        private const int _closeLilyPadsBufferMs = 1000;
        /// <summary>
        /// Replaced on every CancelInstructions call. The loops that are running keep the token
        /// they captured, so replacing the source ends only those runs.
        /// </summary>
        private CancellationTokenSource _replayCancellationTokenSource;
        private CancellationTokenSource _inactiveTimerCancellationTokenSource;

        public event Action OnCompleteActivity;

        /// <summary>
        /// Re-evaluated on each access, so after GoToNextRound it points at the new round's
        /// controller.
        /// </summary>
        private RoundController _currentRoundController => _roundControllers[_model.State.CurrentDefaultRoundIndex];
        private float _transitionDuration => 2f;

        public void Initialize(FrogFeederCoreModel model, ImageLoader imageLoader)
        {
            _input = new FrogFeederInput();
            _model = model;
            foreach (var rc in _roundControllers)
            {
                rc.Initialize(_model, imageLoader, _animations);
            }
            
            // Holds the intro timeline on its first frame until StartFirstRound restores its
            // speed.
            PlayFirstFrameOfAnimation(_introTimeline);
            _uiController.ShowCheckmarkButton(false);
            // These subscriptions are removed in OnDestroy, which null-checks each source in case
            // Initialize never ran.
            _uiController.OnCheckMarkPressed += ConfirmedChoice;
            _model.OnPlayerChoseCorrectAnswer += ChoseCorrectAnswer;
            _model.OnPlayerChoseWrongAnswer += ChoseWrongAnswer;

            _answerSelectInputState = new FrogFeederAnswerSelectInputState();
            _answerSelectInputState.OnClickedFly += ClickedChoice;
            _answerSelectInputState.OnClickedPrompt += ClickedPrompt;
            _pausedInputState = new FrogFeederPausedInputState();

            // Answer selection is enabled here, but StartQuestion pauses input again before
            // anything is presented.
            _input.InputState = _answerSelectInputState;
        }

        private void PlayFirstFrameOfAnimation(PlayableDirector playableDirector)
        {
            playableDirector.RebuildGraph();
            // Speed 0 on the root playable keeps the graph playing but frozen at time zero.
            playableDirector.playableGraph.GetRootPlayable(0).SetSpeed(0);
            playableDirector.Play();
        }

        private async UniTask PlayTimelineAsync(PlayableDirector playableDirector, CancellationToken cancellationToken)
        {
            // A director with no asset completes immediately, so the round flow still starts.
            if (playableDirector.playableAsset == null)
            {
                return;
            }

            var utcs = new UniTaskCompletionSource();

            // The handler removes itself, so replaying the same director does not stack callbacks.
            void BindingStoppedCallback(PlayableDirector y)
            {
                playableDirector.stopped -= BindingStoppedCallback;
                utcs.TrySetResult();
            }

            // The speed must be restored because PlayFirstFrameOfAnimation left the root playable
            // at 0.
            playableDirector.playableGraph.GetRootPlayable(0).SetSpeed(1);
            playableDirector.stopped += BindingStoppedCallback;
            playableDirector.Play();

            // The destroy token passed by StartFirstRound stops the wait if this object is
            // destroyed before the timeline stops.
            await utcs.Task.AttachExternalCancellation(cancellationToken);
        }

        public async void StartFirstRound()
        {
            await PlayTimelineAsync(_introTimeline, this.GetCancellationTokenOnDestroy());
            // A video round at the current index is skipped, so the game starts on the next round.
            if (_model.IsCurrentRoundVideoRound)
            {
                _model.GoToNextRound();
            }
            StartRound();
        }

        private async void StartRound()
        {
            await _uiController.IndicateRound(_model.State.CurrentDefaultRoundIndex);
            _animations.Reset(_model.State.CurrentDefaultRoundIndex);
            StartQuestion();
        }

        private async void StartQuestion()
        {
            _currentRoundController.SetupPromptWords();
            // Input stays paused while prompts and flies are presented, so no choice can be made
            // mid-presentation.
            _input.InputState = _pausedInputState;
            _currentRoundController.AssignWordsToFlies();
            await PlayInstructions();
            await UniTask.Delay(_promptFliesDelayMs);
            var flyWords = _currentRoundController.GetFlyWords();
            foreach (var flyWord in flyWords)
            {
                // Empty words get no fly and no voice-over.
                if (flyWord.Length >= 1)
                {
                    _currentRoundController.ShowFly(flyWord);
                    await _sfxPlayer.PlayVo(_model.GetWordVoAddress(flyWord));
                }
            }

            _uiController.ShowReplayButton(true);
            _input.InputState = _answerSelectInputState;
            // The timer starts only after input is enabled, so the nudge never fires during the
            // presentation.
            StartInactiveTimer();
        }

        public async UniTask PlayInstructions(bool startInactiveTimer = false)
        {
            // A replay cancels any earlier instruction loop and any pending nudge, then runs with
            // a fresh token.
            CancelInstructions();
            CancelInactiveTimer();
            var cancellationToken = _replayCancellationTokenSource.Token;

            await _sfxPlayer.PlayVo(_model.CurrentQuestionInstructionVoAddress);
            // Example: with two prompt words, prompt 0 is displayed and voiced, then prompt 1.
            // Cancellation is checked only before each word, so a voice-over that is already
            // awaited still finishes.
            for (int i = 0; i < _model.CurrentQuestionPromptWords.Length; i++)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                _currentRoundController.DisplayPrompt(i);
                await _sfxPlayer.PlayVo(_model.CurrentQuestionPromptWords[i].VoAddress);
            }

            // The default is false because StartQuestion starts the timer itself once input is
            // enabled.
            if (startInactiveTimer)
            {
                StartInactiveTimer();
            }
        }

        private void CancelInstructions()
        {
            _replayCancellationTokenSource?.Cancel();
            _replayCancellationTokenSource?.Dispose();
            _replayCancellationTokenSource = new CancellationTokenSource();
        }

        private async void StartInactiveTimer()
        {
            // Each call cancels the previous timer, so only the latest run can nudge.
            CancelInactiveTimer();
            var cancellationToken = _inactiveTimerCancellationTokenSource.Token;

            // The token is not passed to Delay, so a cancelled timer still waits out its full
            // delay and then exits at the check below.
            await UniTask.Delay(_model.State.HasGivenInactiveFeedback
                ? _subsequentInactiveTimeLimitMs
                : _initialInactiveTimeLimitMs);
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // With a pending choice, the player hears the selected-inactivity line and the
            // checkmark bounces. Otherwise the player hears the unselected line and the flies
            // blink twice.
            var hasSelection = _model.State.CurrentChoiceWord != null;
            // Question data is looked up by CurrentRoundIndex, not by the default round index used
            // for the controllers.
            var questionData = _model.Data.GetRoundData(_model.State.CurrentRoundIndex).Questions[_model.State.CurrentQuestionIndex];
            var nudgeAudio = hasSelection
                ? questionData.SelectedInactivityVoAddress
                : questionData.UnselectedInactivityVoAddress;
            _model.State.SetHasGivenInactiveFeedback();

            await _sfxPlayer.PlayVo(nudgeAudio);
            // Checked again because the player may act while the nudge voice-over plays.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            
            if (hasSelection)
            {
                _uiController.BounceCheckMarkButton();
            }
            else
            {
                await BlinkFlies(cancellationToken, 2);
            }

            // Re-arms itself, so nudges repeat every 30 s until a cancel.
            StartInactiveTimer();
        }

        /// <summary>
        /// Example with 2 blinks: on for 300 ms, off, a 300 ms gap, on for 300 ms, then off and
        /// break with no trailing gap, about 900 ms in all. A cancel during an "on" wait leaves the
        /// flies highlighted, which CancelInactiveTimer clears when no choice is set.
        /// </summary>
        private async UniTask BlinkFlies(CancellationToken cancellationToken, int numberOfBlinks)
        {
            var blinkIndex = 0;
            while (blinkIndex < numberOfBlinks)
            {
                _currentRoundController.SetAllFliesHighlighted(true);
                await UniTask.Delay(_bugBlinkDurationMs);
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                _currentRoundController.SetAllFliesHighlighted(false);
                if (blinkIndex >= numberOfBlinks - 1)
                {
                    break;
                }

                await UniTask.Delay(_bugBlinkDurationMs);
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                blinkIndex++;
            }
        }

        private void CancelInactiveTimer()
        {
            // Blink highlights are cleared only when no choice word is set. When a choice exists,
            // the fly materials are left untouched.
            if (_model.State.CurrentChoiceWord == null)
            {
                _currentRoundController.SetAllFliesHighlighted(false);
            }

            // The null-conditional calls cover the first call, when no source exists yet.
            _inactiveTimerCancellationTokenSource?.Cancel();
            _inactiveTimerCancellationTokenSource?.Dispose();
            _inactiveTimerCancellationTokenSource = new CancellationTokenSource();
        }

        private void ShowFlies(bool showFlies = true)
        {
            _currentRoundController.ShowAllFlies(showFlies);
        }

        private async void OnQuestionFinished()
        {
            ShowFlies(false);
            // Example: in a round with 3 questions, indices 0 and 1 advance to the next question,
            // and index 2 leads to the chain sequence.
            if (_model.State.CurrentQuestionIndex < _model.Data.QuestionsInRound(_model.State.CurrentRoundIndex) - 1)
            {
                _model.GoToNextQuestion();
                StartQuestion();
                return;
            }

            await PlayChainSequence();
            // Example: with 3 default rounds, rounds 0 and 1 transition, and round 2 completes the
            // activity.
            if (_model.State.CurrentDefaultRoundIndex < _model.Data.DefaultRoundCount - 1)
            {
                TransitionRound();
            }
            else
            {
                OnLastRoundComplete();
            }
        }

        private async void OnLastRoundComplete()
        {
            // A 4 s pause follows the chain sequence before completion is reported.
            await UniTask.Delay(4000);

            OnCompleteActivity?.Invoke();
        }

        private async UniTask PlayChainSequence()
        {
            _animations.CloseFrogMouth(_model.State.CurrentDefaultRoundIndex);

            var lilyPadWords = _model.GetCurrentRoundLilyPadWords();
            _currentRoundController.SetupLilyPads(lilyPadWords);
            // The steps run in sequence: a 1 s camera blend, a 300 ms buffer, then each lily pad
            // opens in turn and its word is voiced.
            await _cameraController.TransitionToChainCamera();
            await UniTask.Delay(_openLilyPadsBufferMs);

            for (var i = 0; i < lilyPadWords.Length; i++)
            {
                _currentRoundController.OpenLilyPad(i);
                await _sfxPlayer.PlayVo(lilyPadWords[i].VoAddress);
            }

            await UniTask.Delay(_closeLilyPadsBufferMs);
            // 1000 ms buffers sit on both sides of closing the pads.
            await _currentRoundController.CloseLilyPads();
            await UniTask.Delay(_closeLilyPadsBufferMs);
        }

        private async UniTask TransitionRound()
        {
            // The target is computed from the current angle before the round advances. Unity
            // reports Euler y in 0 to 360, so a y of 300 gives a target of 240.
            var desiredLocalEulerAngles =
                _gameboardTransform.localRotation.eulerAngles.y - _degreesToRotate;
            _model.GoToNextRound();
            // Closes the frog mouth on the new round's island, because the index has already
            // advanced.
            _animations.CloseFrogMouth(_model.State.CurrentDefaultRoundIndex);

            // The camera blend and the board rotation both take 2 s, so they run together.
            _cameraController.TransitionToDefaultCamera(_transitionDuration);
            await _gameboardTransform.DOLocalRotate(Vector3.up * desiredLocalEulerAngles, _transitionDuration)
                .AsyncWaitForCompletion();
            StartRound();
        }
        
        private void OnDestroy()
        {
            if (_answerSelectInputState != null)
            {
                _answerSelectInputState.OnClickedFly -= ClickedChoice;
                _answerSelectInputState.OnClickedPrompt -= ClickedPrompt;
            }

            if (_model != null)
            {
                _model.OnPlayerChoseCorrectAnswer -= ChoseCorrectAnswer;
                _model.OnPlayerChoseWrongAnswer -= ChoseWrongAnswer;
            }

            if (_uiController != null)
            {
                _uiController.OnCheckMarkPressed -= ConfirmedChoice;
            }

            // Drops every external completion subscriber.
            OnCompleteActivity = null;
        }

        private void Update()
        {
            // Null-conditional because Update can run before Initialize creates the input.
            _input?.OnUpdate(Time.deltaTime);
        }

        private void ClickedChoice(string answerChoice, FlyPosition position)
        {
            // The model records the choice and returns the voice-over address for it, so the nudge
            // timer below already sees a selection.
            var clickedChoiceAudioPath = _model.ChoseAnswer(answerChoice);
            StartInactiveTimer();
            switch (position)
            {
                case FlyPosition.TOP:
                    _animations.LookAtTopBug(_model.State.CurrentDefaultRoundIndex);
                    break;
                case FlyPosition.MID:
                    _animations.LookAtMidBug(_model.State.CurrentDefaultRoundIndex);
                    break;
                case FlyPosition.BOTTOM:
                    _animations.LookAtBottomBug(_model.State.CurrentDefaultRoundIndex);
                    break;
            }

            _currentRoundController.SelectFly(position);
            // Stops any instruction loop, so no further prompts follow the choice's voice-over,
            // which is not awaited.
            CancelInstructions();
            _sfxPlayer.PlayVo(clickedChoiceAudioPath);
            _uiController.ShowCheckmarkButton(true);
        }
        
        private void ClickedPrompt(string promptVoAddress)
        {
            // Stops instructions and restarts the nudge timer. The prompt image itself is shown by
            // the input state before this handler runs.
            CancelInstructions();
            StartInactiveTimer();
            _sfxPlayer.PlayVo(promptVoAddress);
        }

        private void ConfirmedChoice()
        {
            // Input is paused and the timers are cancelled before the model judges the choice, so
            // no click or nudge interrupts the feedback its answer events start.
            _input.InputState = _pausedInputState;
            _uiController.ShowCheckmarkButton(false);
            _uiController.ShowReplayButton(false);
            CancelInstructions();
            CancelInactiveTimer();
            _model.ConfirmedChoice();
            _animations.ConfirmSelection(_model.State.CurrentDefaultRoundIndex);
        }

        private async void ChoseCorrectAnswer(string correctAnswerFeedback)
        {
            _currentRoundController.ShowOnlyCorrectAnswer(_model.State.CurrentChoiceWord.Word);
            
            _animations.SetCorrectAnswer(_model.State.CurrentDefaultRoundIndex, true);
            var positionOfCorrectWord = _currentRoundController.GetPositionOfFlyFromText(_model.State.CurrentChoiceWord.Word);
            _currentRoundController.SetFlyCorrect(positionOfCorrectWord, true);

            _input.InputState = _answerSelectInputState;
            var correctAudioTask = _sfxPlayer.PlayVo(correctAnswerFeedback);
            var waitTillHitFlyTask = _currentRoundController.WaitUntilFrogIsDoneEating(true);
            // Waits for both the feedback voice-over and the eating animation before resetting the
            // island and finishing the question.
            await UniTask.WhenAll(new[] { correctAudioTask, waitTillHitFlyTask });
            _animations.Reset(_model.State.CurrentDefaultRoundIndex);

            OnQuestionFinished();
        }

        private async void ChoseWrongAnswer(System.Collections.Generic.List<HighlightData> highlightData)
        {
            var positionOfWrongWord = _currentRoundController.GetPositionOfFlyFromText(_model.State.CurrentChoiceWord.Word);
            _currentRoundController.SetFlyCorrect(positionOfWrongWord, false);
            _animations.SetCorrectAnswer(_model.State.CurrentDefaultRoundIndex, false);
            // The frog attempt plays out before the frog resets and the highlight feedback begins.
            await _currentRoundController.WaitUntilFrogIsDoneEating(false);
            
            _animations.ContinueAfterWrongAnswer(_model.State.CurrentDefaultRoundIndex);
            _animations.ResetFrog(_model.State.CurrentDefaultRoundIndex);
            // An empty list means every wrong option is used up: the final wrong-answer feedback plays.
            if (highlightData.Count == 0)
            {
                await PlayAndAwaitVoWithDelay(_model.CurrentQuestionFinalWafbAddress, _voPauseDelayMs);
            }

            // Fly words are selected while their line plays, prompt words are highlighted, and
            // other entries only play audio. Each line is followed by a 200 ms pause.
            foreach (var feedbackData in highlightData)
            {
                if (feedbackData.IsFlyWord)
                {
                    _currentRoundController.SelectFly(feedbackData.Text);
                    await PlayAndAwaitVoWithDelay(feedbackData.VoAddress, _voPauseDelayMs);
                    _currentRoundController.DeselectFly(feedbackData.Text);
                }
                else if (feedbackData.IsPromptWord)
                {
                    _currentRoundController.GetPromptControllerByWord(feedbackData.Text).SetHighlightMaterial(true);
                    await PlayAndAwaitVoWithDelay(feedbackData.VoAddress, _voPauseDelayMs);
                    _currentRoundController.GetPromptControllerByWord(feedbackData.Text).SetHighlightMaterial(false);
                }
                else
                {
                    await PlayAndAwaitVoWithDelay(feedbackData.VoAddress, _voPauseDelayMs);
                }
            }

            _uiController.ShowReplayButton(true);
            // Input returns before the instruction replay, and the nudge timer restarts only after
            // it ends.
            _input.InputState = _answerSelectInputState;
            await _sfxPlayer.PlayVo(_model.CurrentQuestionInstructionVoAddress);
            StartInactiveTimer();
        }

        private async UniTask PlayAndAwaitVoWithDelay(string voAddress, int millisecondDelay)
        {
            await _sfxPlayer.PlayVo(voAddress);
            await UniTask.Delay(millisecondDelay);
        }
    }
}
