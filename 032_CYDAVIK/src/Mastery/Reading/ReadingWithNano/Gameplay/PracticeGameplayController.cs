/*
 * Runs one reading session: a tutorial on the title page, then page after page in which the
 * narrator voices the sentence word by word with highlights and the child drags a slider to read
 * aloud, either after the narrator (echo) or along with it (choral), then an end page, one offered
 * replay, and the game end. Control moves through chained coroutines on _coroutineService. Each
 * one polls audio promises frame by frame and then starts the next, while the tap and slider
 * handlers wired in SetupStory only act when the matching enable flag is set. The shared state is
 * _sentenceCounter as the page index, the enable flags and their saved copies, _isTutorial and
 * _echoMode. Analytics events record rounds, taps, slider use and voiced words, and inactivity
 * prompts are chosen from the same flags. The sequences read the page audio keys and slider
 * callbacks that SetupStory fills, so SetupStory has to run before them.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions;
using CYDAVIK.Mastery.Reading.ReadingWithNano.Analytics;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// Settings, WorldController, _coroutineService, _injector and the audio, inactivity,
    /// reading-activity and analytics services used below come from the base class.
    /// </summary>
    internal class PracticeGameplayController : GameplayController<BasicGameplaySettings>
    {
        /// <summary>
        /// Gates the ear button and the picture tap, and is one of the flags PlayInactivity uses to
        /// choose its prompt.
        /// </summary>
        private bool _earButtonEnabled;
        /// <summary>
        /// Gates the next (arrow) button. The on-screen state is set separately through
        /// ToggleFFButton, which is always passed the negation of this flag.
        /// </summary>
        private bool _ffButtonEnabled;
        private DragAndDrop _sliderController;
        private ProjectorController _projectorController;
        /// <summary>
        /// Current page index into Settings.Sentences. It can equal Sentences.Length, which means
        /// the end page is showing, and PlayNextButton moves it one past that to start the replay
        /// or ending branch.
        /// </summary>
        private int _sentenceCounter;
        /// <summary>
        /// Page index mapped to that page's audio key prefix. PlaySplitAudio appends the 1-based
        /// word number to the prefix.
        /// </summary>
        private Dictionary<int, string> _storyAudioStrings;
        /// <summary>
        /// Written by SaveInputState and read back by ReenableInputs.
        /// </summary>
        private bool _earButtonInputState;
        /// <summary>
        /// Holds the next-button flag while narration or choral audio plays, so it can be restored
        /// once the audio finishes.
        /// </summary>
        private bool _ffButtonInputState;
        private bool _sliderControllerInputState;
        /// <summary>
        /// True from the start until PlayNextButtonTutorialAudio clears it on page 1. While it is
        /// true, story audio and slider-end events branch into the tutorial prompts.
        /// </summary>
        private bool _isTutorial = true;
        /// <summary>
        /// True while the replay yes/no dialogue is up. PlayInactivity then prompts for the yes
        /// button ahead of every other prompt.
        /// </summary>
        private bool _endDialogueVisible;
        /// <summary>
        /// Set from the mode setting in SetupStory. Echo means the child reads after the narrator;
        /// otherwise the choral branch is used.
        /// </summary>
        private bool _echoMode = false;
        /// <summary>
        /// Round number sent with RoundStartEvent and RoundEndEvent. It is incremented only when a
        /// round end is logged.
        /// </summary>
        private int _roundCount;
        /// <summary>
        /// Holds the Time.time value at round start, not a duration. PlayNextButton subtracts it to
        /// get the round length.
        /// </summary>
        private float _roundDuration;
        private bool _sliderReachedEndThisRound;
        /// <summary>
        /// Milliseconds the last PlaySplitAudio took, sent as SentenceDuration in Slider_End.
        /// </summary>
        private long _audioDuration;
        private float _sliderStartTime;
        /// <summary>
        /// Pause in seconds placed between consecutive voice lines and steps in most sequences.
        /// </summary>
        private float _delayBetweenVO = 0.45f;
        /// <summary>
        /// Set by an accepted ear or picture tap and cleared by the next button. PlayInactivity
        /// offers the slider prompt only while it is set.
        /// </summary>
        private bool _tappedEarButtonOnce;
        /// <summary>
        /// Guards OnChoralSentencePlayed against starting a second choral playback, and gates
        /// Speak_Word logging inside PlaySplitAudio.
        /// </summary>
        public bool _choralAudioPlaying;
        /// <summary>
        /// Lets RepeatStorySequence offer the replay dialogue once; the second time the story ends,
        /// the game ends.
        /// </summary>
        private bool _firstPlaythrough=true;
        /// <summary>
        /// Set on the first yes or no tap. This class never clears it, so only one answer to the
        /// replay dialogue is acted on.
        /// </summary>
        private bool _endButtonsLocked;
        /// <summary>
        /// Pairs each RoundStartEvent with at most one RoundEndEvent, which PlayNextButton logs
        /// only while this is true.
        /// </summary>
        private bool _hasSentStartRoundLog;

        #region Game Flow Sequences

        /// <summary>
        /// Only the base reset runs; nothing level-specific is cleared here, and the promise
        /// resolves at once.
        /// </summary>
        protected override IPromise ResetForLevel()
        {
            base.ResetForLevel();
            return Promise.Resolved();
        }

        /// <summary>
        /// The intro, outro, round reset and question hooks resolve at once, because this game
        /// drives its flow from PlayRoundIntroSequence and the coroutine chain.
        /// </summary>
        protected override IPromise PlayLevelIntroSequence()
        {
            return Promise.Resolved();
        }

        protected override IPromise PlayLevelOutroSequence(bool isSuccess)
        {
            return Promise.Resolved();
        }

        protected override IPromise ResetForRound()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// The inactivity timer stays paused through the title intro and tutorial prompt one, until
        /// that prompt unpauses it. The returned promise resolves without waiting for the
        /// coroutine.
        /// </summary>
        protected override IPromise PlayRoundIntroSequence()
        {
            InactivityService.PauseTimer(true);
            _coroutineService.Run(PlayTitlePageIntro());
            return Promise.Resolved();
        }

        protected override IPromise PlayQuestionSequence()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// Joins the projector, slider and buttons to this controller: the story's audio keys per
        /// page (NewStoryFormat when given, else the fixed slots), echo or choral mode, the first
        /// picture, and the handlers for every tap and slider event.
        /// </summary>
        protected override IPromise SetupStory()
        {
            _sliderController = WorldController.SliderController;
            _projectorController = WorldController.ProjectorController;

            // The comparison ignores case, so "echo" or "ECHO" also selects echo mode. Any other
            // value, null included, selects choral.
            _echoMode = string.Equals(Settings.ModeSettings.Mode, "Echo", StringComparison.OrdinalIgnoreCase);
            _projectorController.EchoMode = _echoMode;

            var keys = Settings.StoryVoKeys;
            // NewStoryFormat takes precedence whenever it has at least one entry. Otherwise the
            // fourteen fixed slots are used, so a three-entry NewStoryFormat gives pages 0 to 2,
            // and an empty one gives pages 0 to 13.
            var pageKeys = keys.NewStoryFormat != null && keys.NewStoryFormat.Length > 0
                ? keys.NewStoryFormat
                : new[]
                {
                    keys.StorySentence0, keys.StorySentence1, keys.StorySentence2, keys.StorySentence3,
                    keys.StorySentence4, keys.StorySentence5, keys.StorySentence6, keys.StorySentence7,
                    keys.StorySentence8, keys.StorySentence9, keys.StorySentence10, keys.StorySentence11,
                    keys.StorySentence12, keys.StorySentence13
                };
            // A fresh dictionary is built each time, so a repeated setup replaces the earlier keys
            // rather than merging with them.
            _storyAudioStrings = new Dictionary<int, string>();
            for (int i = 0; i < pageKeys.Length; i++)
            {
                _storyAudioStrings[i] = pageKeys[i];
            }

            // The projector receives the audio and coroutine services and the injector before the
            // story's materials are set up on it.
            _projectorController.SetServices(GameAudioService, _coroutineService, _injector);
            _projectorController.SetUpStoryMaterials(Settings.ModeSettings.Story);
            SetupServicesForTappableWords();
            SetupSliderActivityService();

            // Reading alone (echo) can be too fast; reading along with Nano follows its voice.
            _sliderController.TryAgainEnabled = _echoMode;
            // Slider start and stop feed the Slider_Start and Slider_End analytics, and any
            // movement restarts the inactivity timer.
            _sliderController.SliderStart = SliderStartEvent;
            _sliderController.SliderStop = SliderEndEvent;
            _sliderController.SliderMoving = () => InactivityService.RestartTimer();
            _sliderController.SliderAtEnd = OnSliderAtEnd;
            _sliderController.TryAgainSequence = OnTryAgain;
            _sliderController.PlayChoralSentence = OnChoralSentencePlayed;

            // These handlers are added with += and this class removes none of them.
            WorldController.PlayButton.Pressed += OnEarButtonPressed;
            WorldController.PictureButton.Pressed += OnPictureButtonPressed;
            WorldController.NextButton.Pressed += OnNextButtonPressed;
            WorldController.YesButton.Pressed += OnYesButtonPressed;
            WorldController.NoButton.Pressed += OnNoButtonPressed;

            return Promise.Resolved();
        }
        
        /// <summary>
        /// Title page: play the world intro, place the slider, turn the projector on, show sentence
        /// 0 and play two narrator lines, then hand over to tutorial prompt one.
        /// </summary>
        private IEnumerator<float> PlayTitlePageIntro()
        {
            WorldController.ProjectorController.DisableAllTextObjects();

            // Runs the intro as its own coroutine and waits for it, so the slider start positions
            // are set only after the intro finishes.
            yield return _coroutineService.WaitUntilDone(_coroutineService.Run(WorldController.PlayIntro()));

            WorldController.SliderController.SetStartPositions();
            WorldController.ProjectorController.ToggleCamera(false);

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            yield return _coroutineService.WaitUntilDone(_coroutineService.Run(
                WorldController.ProjectorController.ProjectorOnSequence()));

            // Enabling the picture's BoxCollider lets the picture take taps;
            // OnPictureButtonPressed still ignores them until the ear flag is set.
            WorldController.PictureButton.gameObject.GetComponent<BoxCollider>().enabled = true;

            PlaySound("DROLA_Projector_SFX_V4");

            // _sentenceCounter is 0 here on a first run, so the title page shows the first
            // sentence.
            WorldController.ProjectorController.SetStoryText(Settings.Sentences[_sentenceCounter], _sentenceCounter);

            yield return _coroutineService.WaitForSeconds(1.5f);

            var letsReadItOutLoud =
                PlaySound(Settings.NarratorVoKeys.ReadyToReadWithNano);
            // Each audio call returns a promise. The loop yields once per frame until it resolves,
            // which is the pattern used for every voice line in this class.
            while (letsReadItOutLoud.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            InactivityService.RestartTimer();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            var yippityYay =
                PlaySound(Settings.NarratorVoKeys.YipYippityYay);
            while (yippityYay.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            InactivityService.RestartTimer();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            // Started without waiting; this coroutine ends here.
            _coroutineService.Run(PlayTitlePageTutorialPromptOne());
        }

        private IEnumerator<float> PlayTitlePageTutorialPromptOne()
        {
            // Opens round _roundCount (0 on the first run) with a new GUID and the current
            // sentence, and stamps _roundDuration so PlayNextButton can measure the round.
            var gotCaughtUpInStory = new RoundStartEvent("gameplay_round", Guid.NewGuid().ToString(), _roundCount);
            gotCaughtUpInStory.AddField("sentence", Settings.Sentences[_sentenceCounter]);

            _roundDuration = Time.time;

            LearningAnalyticsService.AddAnalyticsEvent(gotCaughtUpInStory);

            _hasSentStartRoundLog = true;

            var nanoWillReadFirst =
                PlaySound(Settings.NarratorVoKeys.NanoWillReadFirst);
            while (nanoWillReadFirst.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            var tapEarButtonToHear = PlaySound(Settings.NarratorVoKeys.TapTheEarButtonToHearMeRead);
            while (tapEarButtonToHear.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            // Unpauses the timer that PlayRoundIntroSequence paused, so inactivity prompts can
            // fire from this point on.
            InactivityService.PauseTimer(false);
            InactivityService.RestartTimer();

            WorldController.ProjectorController.TogglePlayButton(false);

            // Only now can the ear button or picture start the first listen. OnEarButtonPressed
            // kills this chain when it does.
            _earButtonEnabled = true;

            WorldController.ProjectorController.EnablePlayButtonFlash();
            WorldController.HelpingHand.Show(WorldController.ProjectorController.EarButton.transform.position, true);
        }

        /// <summary>
        /// Tutorial step after the first listen: introduce the read-aloud icon and the slider with
        /// mode-specific lines, show the drag gesture, then enable slider, word taps and the ear
        /// button.
        /// </summary>
        private IEnumerator<float> PlayTitlePageTutorialPromptTwo()
        {
            _earButtonEnabled = false;

            InactivityService.RestartTimer();

            WorldController.HelpingHand.Hide();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            if (_echoMode == true)
            {
                // In echo mode the slider reset is started without being awaited, and without the
                // rewind flag that other call sites pass.
                _coroutineService.Run(WorldController.SliderController.ResetForNewRound(false));

                var prompt=PlaySound(Settings.NarratorVoKeys.NowItsYourTurnToRead);
                var introduceReadOutLoud=WorldController.ProjectorController.ToggleReadOutLoudIcon(true);

                // Waits for both the icon animation and the voice line; neither alone ends the
                // loop.
                while (introduceReadOutLoud.State != PromiseState.Resolved || prompt.State != PromiseState.Resolved)
                {
                    yield return 0;
                }

                yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

                var sliderDrag =
                    PlaySound(Settings.NarratorVoKeys.DragTheSliderAndReadOutLoud);
                WorldController.SliderController.PlaySliderAttract();

                while (sliderDrag.State != PromiseState.Resolved)
                {
                    yield return 0;
                }

                InactivityService.RestartTimer();
            }

            else//choral
            {
                // Choral mode plays a different pair of lines, but they are sequenced the same way
                // as in the echo branch.
                var sliderDrag = PlaySound(Settings.NarratorVoKeys.NowLetsReadTogether);
                
                var introduceReadOutLoud = WorldController.ProjectorController.ToggleReadOutLoudIcon(true);

                while (introduceReadOutLoud.State != PromiseState.Resolved
                       || sliderDrag.State != PromiseState.Resolved)
                {
                    yield return 0;
                }

                yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

                var prompt = PlaySound(Settings.NarratorVoKeys.DragTheSliderAndReadOutLoudWithMe);
                
                WorldController.SliderController.PlaySliderAttract();

                while (prompt.State != PromiseState.Resolved)
                {
                    yield return 0;
                }

                InactivityService.RestartTimer();
            }

            // The helping hand moves from the slider's position to its end position over 2
            // seconds, showing the drag.
            WorldController.HelpingHand.TweenFromTo(WorldController.ProjectorController.Slider.position,
                WorldController.ProjectorController.SliderEndPosition.position, 2f, true, true);

            InactivityService.RestartTimer();
            
            WorldController.ProjectorController.AllowTaps = true;
            WorldController.SliderController.AllowInputs = true;

            // The 0.3-second wait keeps the ear button off briefly after slider input opens.
            yield return _coroutineService.WaitForSeconds(.3f);
            WorldController.ProjectorController.TogglePlayButton(false);

            _earButtonEnabled = true;
        }

        /// <summary>
        /// Final tutorial step, reached when the slider hits its end in echo tutorial or after
        /// choral audio in tutorial. It re-enables the ear button, then directs the child to the
        /// next button.
        /// </summary>
        private IEnumerator<float> PlayTitlePageTutorialPromptThree()
        {
            WorldController.ProjectorController.TogglePlayButton(false);

            _earButtonEnabled = true;

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            WorldController.HelpingHand.Hide();
            WorldController.ProjectorController.ToggleFFButton(false);

            var letsGoToNextPage =
                PlaySound(Settings.NarratorVoKeys.LetsGoToTheNextPage);
            while (letsGoToNextPage.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            InactivityService.RestartTimer();

            WorldController.HelpingHand.Show(WorldController.ProjectorController.FFButton.position, true);

            // Setting this lets OnNextButtonPressed accept the tap, which goes on to
            // PlayNextButton.
            _ffButtonEnabled = true;
        }

        /// <summary>
        /// Voices the current page, then rewinds the slider if it has moved off _minX. In the
        /// tutorial it continues with prompt two; otherwise it restores the inputs that the ear or
        /// picture handler turned off.
        /// </summary>
        private IEnumerator<float> PlayStoryAudio()
        {
            WorldController.ProjectorController.ToggleReadOutLoudIcon(false);
            WorldController.SliderController.StopSliderAttract();

            // Waits for every word of the current sentence to play before anything is reset.
            yield return _coroutineService.WaitUntilDone(_coroutineService.Run(PlaySplitAudio(Settings.Sentences[_sentenceCounter])));


            if (_isTutorial == true)
            {
                // The rewind sound and reset happen only when the slider sits past its minimum x;
                // a slider already at the start is left alone.
                if (WorldController.SliderController.transform.position.x >
                    WorldController.SliderController._minX)
                {
                    PlaySound("Slider_Rewind_Long_SFX");
                    yield return _coroutineService.WaitUntilDone(_coroutineService.Run(WorldController.SliderController
                        .ResetForNewRound(true)));
                }
                _coroutineService.Run(PlayTitlePageTutorialPromptTwo());
            }

            else
            {
                WorldController.ProjectorController.TurnOffAllHighlights();
                // Resetting is held true during the rewind, so ear and picture taps are refused
                // until it is set false below.
                WorldController.ProjectorController.Resetting = true;

                if (WorldController.SliderController.transform.position.x > WorldController.SliderController._minX)
                {
                    PlaySound("Slider_Rewind_Long_SFX");
                    yield return _coroutineService.WaitUntilDone(_coroutineService.Run(WorldController.SliderController
                        .ResetForNewRound(true)));
                }

                WorldController.SliderController.PlaySliderAttract();

                _earButtonEnabled = true;
                // Restores the next-button state saved by the tap handler, so a next button that
                // was available before listening stays available.
                _ffButtonEnabled = _ffButtonInputState;

                // The toggle takes the negated flag, matching the convention used throughout.
                WorldController.ProjectorController.ToggleFFButton(!_ffButtonInputState);
                WorldController.ProjectorController.TogglePlayButton(false);

                WorldController.ProjectorController.Resetting = false;
                WorldController.ProjectorController.ToggleReadOutLoudIcon(true);
                WorldController.SliderController.AllowInputs = true;
                WorldController.ProjectorController.AllowTaps = true;
            }
        }

        /// <summary>
        /// Every tap is logged with whether the ear button was enabled at that moment. The tap only
        /// acts when enabled and the projector is not resetting.
        /// </summary>
        public void OnEarButtonPressed()
        {
            var earButtonAnalyticsEvent =
                new TapInteractionEvent(new Vector2(Input.mousePosition.x, Input.mousePosition.y),
                    "listen_button", _earButtonEnabled);
            LearningAnalyticsService.AddAnalyticsEvent(earButtonAnalyticsEvent);

            if (_earButtonEnabled == true && WorldController.ProjectorController.Resetting == false)
            {
                _tappedEarButtonOnce = true;
                _earButtonEnabled = false;
                // Saves the next-button state before disabling it; PlayStoryAudio or
                // PlayChoralSliderAudio restores it from this copy.
                _ffButtonInputState = _ffButtonEnabled;
                _ffButtonEnabled = false;
                WorldController.SliderController.AllowInputs = false;

                WorldController.ProjectorController.ToggleFFButton(!_ffButtonEnabled);
                WorldController.ProjectorController.TogglePlayButton(true);

                InactivityService.RestartTimer();

                // Stops any voice line still playing in the General layer, so narration does not
                // overlap the story audio.
                GameAudioService.StopAllInLayer("General");

                PlaySound("Button_Click_SFX");
                WorldController.ProjectorController.TurnOffAllHighlights();

                WorldController.ProjectorController.AllowTaps = false;
                WorldController.ProjectorController.Resetting = false;
                WorldController.ProjectorController.TogglePlayButton(true);
                WorldController.HelpingHand.Hide();

                // KillAll stops every running sequence first, including a prompt chain still
                // waiting on audio, so the new PlayStoryAudio is the only one driving the flow.
                _coroutineService.KillAll();
                _coroutineService.Run(PlayStoryAudio());
            }
        }

        /// <summary>
        /// Same gate and same effects as the ear button, logged as a "screen" tap, except that
        /// running coroutines are not killed before PlayStoryAudio starts.
        /// </summary>
        public void OnPictureButtonPressed()
        {
            var pictureAnalyticsEvent =
                new TapInteractionEvent(new Vector2(Input.mousePosition.x, Input.mousePosition.y),
                "screen", _earButtonEnabled);
            LearningAnalyticsService.AddAnalyticsEvent(pictureAnalyticsEvent);
            
            if (_earButtonEnabled == true && WorldController.ProjectorController.Resetting == false)
            {
                _tappedEarButtonOnce = true;
                _earButtonEnabled = false;
                _ffButtonInputState = _ffButtonEnabled;
                _ffButtonEnabled = false;
                WorldController.SliderController.AllowInputs = false;

                WorldController.ProjectorController.ToggleFFButton(!_ffButtonEnabled);
                WorldController.ProjectorController.TogglePlayButton(true);

                InactivityService.RestartTimer();

                GameAudioService.StopAllInLayer("General");

                PlaySound("Button_Click_SFX");
                WorldController.ProjectorController.TurnOffAllHighlights();

                WorldController.ProjectorController.AllowTaps = false;
                WorldController.ProjectorController.Resetting = false;
                WorldController.ProjectorController.TogglePlayButton(true);
                WorldController.HelpingHand.Hide();

                _coroutineService.Run(PlayStoryAudio());
            }
        }

        /// <summary>
        /// Slider reached its end. In echo mode the highlights and narration stop. In the echo
        /// tutorial the slider locks and prompt three runs; otherwise the ReverseSlider flag
        /// alternates on each arrival.
        /// </summary>
        private void OnSliderAtEnd()
        {
            if (_sliderReachedEndThisRound == false)
            {
                _sliderReachedEndThisRound = true;
            }

            PlaySound("Slider_End_Bumper_SFX");

            if (_echoMode == true)
            {
                WorldController.ProjectorController.TurnOffAllHighlights();
                GameAudioService.StopAllInLayer("General");
            }

            InactivityService.RestartTimer();
            WorldController.HelpingHand.Hide();

            // Choral tutorial is not handled here; it moves on through PlayChoralSliderAudio
            // instead.
            if (_isTutorial == true && _echoMode)
            {
                WorldController.SliderController.AllowInputs = false;
                _coroutineService.Run(PlayTitlePageTutorialPromptThree());
            }

            else
            {
                // When ReverseSlider was already set, this arrival clears it and nothing else
                // changes.
                if (WorldController.SliderController.ReverseSlider == true)
                {
                    WorldController.ProjectorController.Resetting = false;
                    WorldController.SliderController.ReverseSlider = false;
                }

                else
                {
                    // First arrival: slider input stays open and ReverseSlider is set. In echo
                    // mode the next button also becomes available.
                    WorldController.ProjectorController.Resetting = false;
                    WorldController.SliderController.AllowInputs = true;
                    WorldController.SliderController.ReverseSlider = true;
                   
                    if (_echoMode == true)
                    {
                        WorldController.ProjectorController.ToggleFFButton(false);
                        _ffButtonEnabled = true;
                    }
                }
            }
        }      

        /// <summary>
        /// The tap is logged with the next-button flag and restarts the timer whether or not it is
        /// accepted.
        /// </summary>
        private void OnNextButtonPressed()
        {
            var nextAnalyticsEvent =
                new TapInteractionEvent(new Vector2(Input.mousePosition.x, Input.mousePosition.y),
                    "done_button", _ffButtonEnabled);
            LearningAnalyticsService.AddAnalyticsEvent(nextAnalyticsEvent);
            
            InactivityService.RestartTimer();

            if (_ffButtonEnabled == true)
            {
                // Clearing this means the slider inactivity prompt waits for the child to listen
                // again on the next page.
                _tappedEarButtonOnce = false;
                WorldController.ProjectorController.ToggleReadOutLoudIcon(false);
                GameAudioService.StopAllInLayer("General");

                PlaySound("Button_Click_SFX");
                WorldController.ProjectorController.TurnOffAllHighlights();

                WorldController.ProjectorController.AllowTaps = false;
                WorldController.ProjectorController.Resetting = false;

                WorldController.ProjectorController.ToggleFFButton(true);
                // The flag is cleared before PlayNextButton runs, so a second quick tap does
                // nothing.
                _ffButtonEnabled = false;

                WorldController.HelpingHand.Hide();

                PlayNextButton();
            }
        }

        /// <summary>
        /// The lock is taken before the sequence starts, so repeated or combined yes/no taps cannot
        /// start a second sequence.
        /// </summary>
        private void OnYesButtonPressed()
        {
            if ((_endButtonsLocked == false))
            {
                _endButtonsLocked = true;
                var yesAnalyticsEvent =
                    new TapInteractionEvent(new Vector2(Input.mousePosition.x, Input.mousePosition.y),
                        "ReplayYesButton", true);
                LearningAnalyticsService.AddAnalyticsEvent(yesAnalyticsEvent);
                _coroutineService.Run(YesButtonSequence());
            }
        }

        /// <summary>
        /// Replay chosen: confirm with a voice line, lower and hide the end dialogue, then run the
        /// title sequence again.
        /// </summary>
        private IEnumerator<float> YesButtonSequence()
        {
            WorldController.HelpingHand.Hide();

            GameAudioService.StopAllInLayer("General");
            
            PlaySound("Button_Click_SFX");

            InactivityService.RestartTimer();

            var yippityYes=
                PlaySound(Settings.NarratorVoKeys.YepYippityYes);
            while (yippityYes.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            // Cleared once the confirmation line ends, so inactivity stops offering the yes
            // prompt.
            _endDialogueVisible = false;

            InactivityService.RestartTimer();

            PlaySound("Window_Down_SFX");
            WorldController.ProjectorController.DeactivateEndDialogue();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            WorldController.ProjectorController.ToggleEndDialogueGO(false);

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            InactivityService.RestartTimer();

            _coroutineService.Run(PlaySubsequentTitleSequence());
        }

        /// <summary>
        /// Same lock as the yes button; one answer per dialogue.
        /// </summary>
        private void OnNoButtonPressed()
        {
            if (_endButtonsLocked == false)
            {
                _endButtonsLocked = true;
                var noAnalyticsEvent =
                    new TapInteractionEvent(new Vector2(Input.mousePosition.x, Input.mousePosition.y),
                        "ReplayNoButton", true);
                LearningAnalyticsService.AddAnalyticsEvent(noAnalyticsEvent);
                _coroutineService.Run(NoButtonSequence());
            }
        }

        /// <summary>
        /// Replay declined: show the goodbye picture, play the farewell line, lower the dialogue
        /// and run the game end.
        /// </summary>
        private IEnumerator<float> NoButtonSequence()
        {
            WorldController.HelpingHand.Hide();

            GameAudioService.StopAllInLayer("General");

            PlaySound("Button_Click_SFX");

            InactivityService.RestartTimer();

            var noYippity =
                PlaySound(Settings.NarratorVoKeys.NoppityNo);
            while (noYippity.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            WorldController.ProjectorController.SetNanoGoodbyeImage();

            PlaySound("Projector_Slide_Change_SFX");
            WorldController.ProjectorController.TurnStoryPage();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            var ohKiddyDoke =
                PlaySound(Settings.NarratorVoKeys.OhKiddyDoke);
            while (ohKiddyDoke.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            InactivityService.RestartTimer();

            // The next button is enabled here, but GameEndSequence disables it again as soon as it
            // starts.
            WorldController.ProjectorController.ToggleFFButton(false);
            _ffButtonEnabled = true;

            _endDialogueVisible = false;

            InactivityService.RestartTimer();

            PlaySound("Window_Down_SFX");
            WorldController.ProjectorController.DeactivateEndDialogue();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            WorldController.ProjectorController.ToggleEndDialogueGO(false);

            _coroutineService.Run(GameEndSequence());
        }

        /// <summary>
        /// Returns to page 0 for the optional replay. It loads page 0's material and then shows the
        /// end text, with the ear and next buttons both off.
        /// </summary>
        private IEnumerator<float> PlayStoryAgain()
        {
            _sentenceCounter = 0;

            // The UI changes run in Finally after SetNextMaterial settles. The coroutine itself
            // yields only one frame, so a caller waiting on it can carry on before the material
            // has loaded.
            WorldController.ProjectorController.SetNextMaterial(_sentenceCounter).Finally(() =>
            {
                PlaySound("Projector_Slide_Change_SFX");
                WorldController.ProjectorController.TurnStoryPage();

                WorldController.ProjectorController.SetEndText();
                WorldController.ProjectorController.TogglePlayButton(true);
                WorldController.ProjectorController.ToggleFFButton(true);
                _earButtonEnabled = false;
                _ffButtonEnabled = false;
            });

            yield return 0;
        }

        /// <summary>
        /// Reached through the slider's TryAgainSequence callback, which SetupStory enables only in
        /// echo mode.
        /// </summary>
        private void OnTryAgain()
        {
            WorldController.HelpingHand.Hide();
            InactivityService.RestartTimer();
            GameAudioService.StopAllInLayer("General");
            _coroutineService.Run(TryAgainSequence());
        }

        /// <summary>
        /// Slider callback for choral reading. Echo mode ignores it, and a call while choral audio
        /// is already playing is dropped.
        /// </summary>
        private void OnChoralSentencePlayed()
        {
            if (_echoMode == true)
            {
                return;
            }
            
            if (_choralAudioPlaying == false)
            {
                _choralAudioPlaying = true;

                // Saves the next-button state for PlayChoralSliderAudio to restore, then disables
                // it during the playback.
                _ffButtonInputState = _ffButtonEnabled;
                _ffButtonEnabled = false;
                WorldController.ProjectorController.ToggleFFButton(true);

                _coroutineService.Run(PlayChoralSliderAudio());
            }
        }

        /// <summary>
        /// Voices the sentence while the child drags, with word taps and the ear button off.
        /// Afterwards it either moves into tutorial prompt three or re-enables the ear and next
        /// buttons.
        /// </summary>
        private IEnumerator<float> PlayChoralSliderAudio()
        {
            _earButtonEnabled = false;
            WorldController.ProjectorController.TogglePlayButton(true);


            GameAudioService.StopAllInLayer("General");

            InactivityService.RestartTimer();

            WorldController.ProjectorController.TurnOffAllHighlights();

            WorldController.HelpingHand.Hide();

            WorldController.ProjectorController.ToggleReadOutLoudIcon(true);

            WorldController.ProjectorController.AllowTaps = false;

            // _choralAudioPlaying is still true during this call, so PlaySplitAudio logs a
            // Speak_Word event for each voiced word.
            yield return _coroutineService.WaitUntilDone(_coroutineService.Run(PlaySplitAudio(Settings.Sentences[_sentenceCounter])));

            _choralAudioPlaying = false;

            // Restores the saved next-button state. Outside the tutorial the next button is then
            // forced on just below.
            _ffButtonEnabled = _ffButtonInputState;
            WorldController.ProjectorController.ToggleFFButton(!_ffButtonInputState);


            if (_isTutorial == true)
            {
                WorldController.SliderController.AllowInputs = false;
                _coroutineService.Run(PlayTitlePageTutorialPromptThree());
            }
            else
            {
                _earButtonEnabled = true;
                _ffButtonEnabled = true;
                WorldController.ProjectorController.TogglePlayButton(false);
                WorldController.ProjectorController.ToggleFFButton(false);
            }

            // The read-aloud icon is hidden when the slider has hit its end and is no longer being
            // dragged, and always in the tutorial.
            if ((WorldController.SliderController.EndHit && !WorldController.SliderController.SliderDragging) ||
                _isTutorial)
            {
                WorldController.ProjectorController.ToggleReadOutLoudIcon(false);
            }

            WorldController.ProjectorController.AllowTaps = true;

            // Unloads the previous page's material after the choral playback.
            WorldController.ProjectorController.UnloadPreviousMaterial();
        }

        /// <summary>
        /// Plays the sentence one word at a time using the current page's key, highlighting each
        /// word while it plays. The blocks cover word indexes 0 to 5.
        /// </summary>
        private IEnumerator<float> PlaySplitAudio(string sentence)
        {
            WorldController.ProjectorController.AllowTaps = false;

            // The key comes from _sentenceCounter, not from the sentence argument.
            // PlaySubsequentTitleSequence passes sentence 0 while the counter is 0 after
            // PlayStoryAgain, which keeps the two aligned.
            var audioFormat =_storyAudioStrings[_sentenceCounter];

            // Full stops are removed and the text is split on spaces: "The cat sat." becomes
            // ["The", "cat", "sat"], so blocks 0 to 2 run and blocks 3 to 5 are skipped.
            var sentenceWords = sentence.Replace(".", string.Empty).Split(' ');
            var sentenceLength = sentenceWords.Length;

            var startDuration = Time.time;

            InactivityService.RestartTimer();

            // Each block turns on highlight i, plays key + (i + 1), waits, and turns the highlight
            // off. With a key K, word 0 plays "K1" and word 5 plays "K6".
            if (0 < sentenceLength)
            {
                WorldController.ProjectorController.TextControllers[0].TurnVOHighlightOn();
                var wordZero = PlaySound(audioFormat+(1).ToString());
                while (wordZero.State != PromiseState.Resolved)
                {
                    yield return 0;
                }
                WorldController.ProjectorController.TextControllers[0].TurnHighlightOff();
                
                var tc1 = WorldController.ProjectorController.TextControllers[0];
                // InverseLerp gives the slider's x as a 0 to 1 fraction of this word's bounds,
                // clamped. With left 2, right 6 and x 3 the result is 0.25, and an x beyond 6
                // gives 1.
                var wordZeroIndexPercent = Mathf.InverseLerp(tc1.LeftTextBounds, tc1.RightTextBounds,
                    _sliderController.transform.position.x);
                // The same fraction measured across the slider's whole range, _minX to _maxX.
                var sliderTotalPercent = Mathf.InverseLerp(_sliderController._minX, _sliderController._maxX,
                    _sliderController.transform.position.x);

                // Records the word, its index, the projector's slider word index and both
                // fractions, read after the word's audio has finished.
                var speakWord =new Speak_Word
                {
                    Word = sentenceWords[0],
                    WordIdx = 0,
                    SliderWordIdx = WorldController.ProjectorController.SliderIndex,
                    SliderWordPct = wordZeroIndexPercent,
                    SliderTotalPct = sliderTotalPercent
                };

                if (_choralAudioPlaying)//avoid logging double events on first rounds
                {
                    LearningAnalyticsService.AddAnalyticsEvent(speakWord);   
                }

            }

            // The second word follows the same steps with index 1 and suffix 2; each later block
            // shifts both numbers by one.
            if (1 < sentenceLength)
            {
                WorldController.ProjectorController.TextControllers[1].TurnVOHighlightOn();
                var wordOne = PlaySound(audioFormat + (2).ToString());
                while (wordOne.State != PromiseState.Resolved)
                {
                    yield return 0;
                }
                WorldController.ProjectorController.TextControllers[1].TurnHighlightOff();
                
                var tc2 = WorldController.ProjectorController.TextControllers[1];
                var wordOneIndexPercent = Mathf.InverseLerp(tc2.LeftTextBounds, tc2.RightTextBounds,
                    _sliderController.transform.position.x);
                var sliderTotalPercent = Mathf.InverseLerp(_sliderController._minX, _sliderController._maxX,
                    _sliderController.transform.position.x);

                var speakWord =new Speak_Word
                {
                    Word = sentenceWords[1],
                    WordIdx = 1,
                    SliderWordIdx = WorldController.ProjectorController.SliderIndex,
                    SliderWordPct = wordOneIndexPercent,
                    SliderTotalPct=sliderTotalPercent
                };

                if (_choralAudioPlaying)
                {
                    LearningAnalyticsService.AddAnalyticsEvent(speakWord);
                }
            }

            if (2 < sentenceLength)
            {
                WorldController.ProjectorController.TextControllers[2].TurnVOHighlightOn();
                var wordTwo = PlaySound(audioFormat + (3).ToString());
                while (wordTwo.State != PromiseState.Resolved)
                {
                    yield return 0;
                }
                WorldController.ProjectorController.TextControllers[2].TurnHighlightOff();

                var tc3 = WorldController.ProjectorController.TextControllers[2];
                var wordTwoIndexPercent = Mathf.InverseLerp(tc3.LeftTextBounds, tc3.RightTextBounds,
                    _sliderController.transform.position.x);
                var sliderTotalPercent = Mathf.InverseLerp(_sliderController._minX, _sliderController._maxX,
                    _sliderController.transform.position.x);

                var speakWord =new Speak_Word
                {
                    Word = sentenceWords[2],
                    WordIdx = 2,
                    SliderWordIdx = WorldController.ProjectorController.SliderIndex,
                    SliderWordPct = wordTwoIndexPercent,
                    SliderTotalPct=sliderTotalPercent
                };

                if (_choralAudioPlaying)
                {
                    LearningAnalyticsService.AddAnalyticsEvent(speakWord);
                }
            }

            if (3 < sentenceLength)
            {
                WorldController.ProjectorController.TextControllers[3].TurnVOHighlightOn();
                var wordThree = PlaySound(audioFormat + (4).ToString());
                while (wordThree.State != PromiseState.Resolved)
                {
                    yield return 0;
                }
                WorldController.ProjectorController.TextControllers[3].TurnHighlightOff();

                var tc4 = WorldController.ProjectorController.TextControllers[3];
                var wordThreeIndexPercent = Mathf.InverseLerp(tc4.LeftTextBounds, tc4.RightTextBounds,
                    _sliderController.transform.position.x);
                var sliderTotalPercent = Mathf.InverseLerp(_sliderController._minX, _sliderController._maxX,
                    _sliderController.transform.position.x);
                
                var speakWord =new Speak_Word
                {
                    Word = sentenceWords[3],
                    WordIdx = 3,
                    SliderWordIdx = WorldController.ProjectorController.SliderIndex,
                    SliderWordPct = wordThreeIndexPercent,
                    SliderTotalPct=sliderTotalPercent
                };

                if (_choralAudioPlaying)
                {
                    LearningAnalyticsService.AddAnalyticsEvent(speakWord);
                }
            }

            if (4 < sentenceLength)
            {
                WorldController.ProjectorController.TextControllers[4].TurnVOHighlightOn();
                var wordFour = PlaySound(audioFormat + (5).ToString());
                while (wordFour.State != PromiseState.Resolved)
                {
                    yield return 0;
                }
                WorldController.ProjectorController.TextControllers[4].TurnHighlightOff();

                var tc5 = WorldController.ProjectorController.TextControllers[4];
                var wordFourIndexPercent = Mathf.InverseLerp(tc5.LeftTextBounds, tc5.RightTextBounds,
                    _sliderController.transform.position.x);
                var sliderTotalPercent = Mathf.InverseLerp(_sliderController._minX, _sliderController._maxX,
                    _sliderController.transform.position.x);
                
                var speakWord =new Speak_Word
                {
                    Word = sentenceWords[4],
                    WordIdx = 4,
                    SliderWordIdx = WorldController.ProjectorController.SliderIndex,
                    SliderWordPct = wordFourIndexPercent,
                    SliderTotalPct=sliderTotalPercent
                };

                if (_choralAudioPlaying)
                {
                    LearningAnalyticsService.AddAnalyticsEvent(speakWord);
                }
            }

            // Sixth block, index 5 and suffix 6. A word past this index gets no audio or
            // highlight.
            if (5 < sentenceLength)
            {
                WorldController.ProjectorController.TextControllers[5].TurnVOHighlightOn();
                var wordFive = PlaySound(audioFormat + (6).ToString());
                while (wordFive.State != PromiseState.Resolved)
                {
                    yield return 0;
                }
                WorldController.ProjectorController.TextControllers[5].TurnHighlightOff();

                var tc6 = WorldController.ProjectorController.TextControllers[5];
                var wordFiveIndexPercent = Mathf.InverseLerp(tc6.LeftTextBounds, tc6.RightTextBounds,
                    _sliderController.transform.position.x);
                var sliderTotalPercent = Mathf.InverseLerp(_sliderController._minX, _sliderController._maxX,
                    _sliderController.transform.position.x);

                var speakWord = new Speak_Word
                {
                    Word = sentenceWords[5],
                    WordIdx = 5,
                    SliderWordIdx = WorldController.ProjectorController.SliderIndex,
                    SliderWordPct = wordFiveIndexPercent,
                    SliderTotalPct = sliderTotalPercent
                };

                if (_choralAudioPlaying)
                {
                    LearningAnalyticsService.AddAnalyticsEvent(speakWord);
                }
            }

            // Elapsed seconds are converted to whole milliseconds. A start at 10.0 and an end at
            // 13.25 gives 3250, which SliderEndEvent reports as SentenceDuration.
            _audioDuration = (long)((Time.time - startDuration) * 1000);

            InactivityService.RestartTimer();

            WorldController.ProjectorController.AllowTaps = true;
        }

        /// <summary>
        /// Echo "too fast" path: lock every input, play two lines, rewind the slider, then reopen
        /// the slider, taps and ear button. The next button stays off until the slider reaches its
        /// end again.
        /// </summary>
        private IEnumerator<float> TryAgainSequence()
        {
            _earButtonEnabled = false;
            _ffButtonEnabled = false;
            WorldController.ProjectorController.ToggleFFButton(true);
            WorldController.ProjectorController.TogglePlayButton(true);
            WorldController.SliderController.AllowInputs = false;

            WorldController.ProjectorController.AllowTaps = false;

            var whoaThatWasTooFast =
                PlaySound(Settings.NarratorVoKeys.WhoaThatWasALittleTooFast);
            while (whoaThatWasTooFast.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            var tryAgain =
                PlaySound(Settings.NarratorVoKeys.TryReadingThatAgain);
            while (tryAgain.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            WorldController.ProjectorController.TurnOffAllHighlights();
            // Resetting stays true while the slider rewinds, and ear and picture taps are refused
            // until it is cleared at the end.
            WorldController.ProjectorController.Resetting = true;

            PlaySound("Slider_Rewind_Long_SFX");
            yield return _coroutineService.WaitUntilDone(_coroutineService.Run(WorldController.SliderController
                .ResetForNewRound(true)));

            WorldController.SliderController.PlaySliderAttract();

            WorldController.SliderController.AllowInputs = true;
            WorldController.ProjectorController.AllowTaps = true;
            WorldController.ProjectorController.TogglePlayButton(false);
            WorldController.ProjectorController.ToggleFFButton(true);
            WorldController.ProjectorController.ToggleReadOutLoudIcon(true);

            _earButtonEnabled = true;
            _ffButtonEnabled = false;
            WorldController.ProjectorController.Resetting = false;
        }

        /// <summary>
        /// Runs when page 1 opens. It ends the tutorial, plays the mode's "keep reading" line and
        /// points the helping hand at the ear button.
        /// </summary>
        private IEnumerator<float> PlayNextButtonTutorialAudio()
        {
            // Cleared right at the start, so taps made during this line already take the
            // non-tutorial branches.
            _isTutorial = false;

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);
            GameAudioService.StopAllInLayer("General");

            var nextButtonAudio =
                PlaySound(_echoMode
                    ? Settings.NarratorVoKeys.KeepReadingOutLoudAfterNano
                    : Settings.NarratorVoKeys.KeepReadingOutLoudWithNano);

            // The ear button is enabled before the line finishes, while word taps stay off until
            // it ends.
            _earButtonEnabled = true;
            
            while (nextButtonAudio.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            WorldController.HelpingHand.Show(WorldController.ProjectorController.EarButton.transform.position, true);

            InactivityService.RestartTimer();

            WorldController.ProjectorController.AllowTaps = true;
        }

        /// <summary>
        /// Closes the round, advances the page and picks the next step. With 4 sentences, pages 0
        /// to 3 are story pages; from page 3 the counter becomes 4 and shows the end page, and a
        /// tap there makes it 5 and runs RepeatStorySequence.
        /// </summary>
        private void PlayNextButton()
        {
            InactivityService.RestartTimer();

            if (_hasSentStartRoundLog == true)
            {
                // Duration is (now − start) × 1000 in milliseconds: a round started at 10.0 and
                // ended at 14.25 is logged as 4250.
                var roundEndEvent =
                    new RoundEndEvent((long) ((Time.time - _roundDuration)*1000), null,"gameplay_round",
                        Guid.NewGuid().ToString(), _roundCount);
                LearningAnalyticsService.AddAnalyticsEvent(roundEndEvent);

                _hasSentStartRoundLog = false;
                _roundCount++;
            }

            _sentenceCounter++;

            if (_sentenceCounter <= Settings.Sentences.Length)
            {
                // Page sound, turn and the next sequence wait for the new material to load through
                // Then.
                WorldController.ProjectorController.SetNextMaterial(_sentenceCounter).Then(x =>
                {
                    PlaySound("Projector_Slide_Change_SFX");
                    WorldController.ProjectorController.TurnStoryPage();

                    if (_sentenceCounter != Settings.Sentences.Length)
                    {
                        _coroutineService.Run(NextPageSequence());
                    }

                    if (_sentenceCounter ==Settings.Sentences.Length)
                    {
                        _coroutineService.Run(TransitionToEndPage());
                    }
                });
            }
            else
            {
                _coroutineService.Run(RepeatStorySequence());
            }
        }

        /// <summary>
        /// Shows the new sentence, rewinds the slider, turns the ear button back on and opens a new
        /// analytics round.
        /// </summary>
        private IEnumerator<float> NextPageSequence()
        {
            WorldController.ProjectorController.SetStoryText(Settings.Sentences[_sentenceCounter], _sentenceCounter);

            WorldController.ProjectorController.Resetting = true;
            // Cleared for the new page before the slider rewinds.
            _sliderReachedEndThisRound = false;
            PlaySound("Slider_Rewind_Long_SFX");
            yield return _coroutineService.WaitUntilDone(_coroutineService.Run(WorldController.SliderController
                .ResetForNewRound(true)));

            WorldController.ProjectorController.Resetting = false;

            WorldController.ProjectorController.TogglePlayButton(false);

            _earButtonEnabled = true;

            WorldController.ProjectorController.EnablePlayButtonFlash();

            var roundStartEvent =
                new RoundStartEvent("gameplay_round", Guid.NewGuid().ToString(), _roundCount);
            roundStartEvent.AddField("sentence", Settings.Sentences[_sentenceCounter]);

            _roundDuration = Time.time;

            LearningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
            
            _hasSentStartRoundLog = true;

            // Page 1 holds the ear button and word taps off until PlayNextButtonTutorialAudio
            // finishes its line; later pages open taps straight away.
            if (_sentenceCounter == 1)
            {
                _earButtonEnabled = false;
                WorldController.ProjectorController.AllowTaps = false;
                _coroutineService.Run(PlayNextButtonTutorialAudio());
            }
            else
            {
                WorldController.ProjectorController.AllowTaps = true;
            }
        }

        /// <summary>
        /// End page: show the end text, lock the ear button and slider, then after a second enable
        /// the next button and play the closing line. The next tap leads to RepeatStorySequence.
        /// </summary>
        private IEnumerator<float> TransitionToEndPage()
        {
            WorldController.ProjectorController.TogglePlayButton(true);
            _earButtonEnabled = false;

            WorldController.ProjectorController.SetEndText();
            WorldController.ProjectorController.ToggleReadOutLoudIcon(false);
            WorldController.SliderController.AllowInputs = false;

            yield return _coroutineService.WaitForSeconds(1f);

            WorldController.ProjectorController.ToggleFFButton(false);
            _ffButtonEnabled = true;

            WorldController.HelpingHand.Show(WorldController.ProjectorController.FFButton.position, true);

            PlaySound(Settings.NarratorVoKeys.TheEnd);

            yield return _coroutineService.WaitForSeconds(1f);
        }

        /// <summary>
        /// The first finish of the story offers a replay through PlayStoryAgain and the popup. A
        /// later finish shows the goodbye picture and ends the game.
        /// </summary>
        private IEnumerator<float> RepeatStorySequence()
        {
            if (_firstPlaythrough)
            {
                _firstPlaythrough = false;
                _ffButtonEnabled = false;
                WorldController.ProjectorController.ToggleFFButton(true);
                // The flag is cleared before the replay starts, so finishing the replayed story
                // takes the else branch.
                yield return _coroutineService.WaitUntilDone(_coroutineService.Run(PlayStoryAgain()));
                _coroutineService.Run(PlayPopupSequence());
            }
            else
            {
                WorldController.ProjectorController.SetNanoGoodbyeImage();

                PlaySound("Projector_Slide_Change_SFX");
                WorldController.ProjectorController.TurnStoryPage();
                _coroutineService.Run(GameEndSequence());
            }
        }

        /// <summary>
        /// Shutdown: lock every input, play two farewell lines, pause the inactivity timer, stop
        /// the projector loop started in PlayTitlePageIntro, play the outro and report completion.
        /// </summary>
        private IEnumerator<float> GameEndSequence()
        {
            _earButtonEnabled = false;
            _ffButtonEnabled = false;
            WorldController.ProjectorController.ToggleFFButton(true);
            WorldController.ProjectorController.TogglePlayButton(true);

            var thanksForReading =
                PlaySound(Settings.NarratorVoKeys.ThanksForReadingWithNano);
            while (thanksForReading.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            InactivityService.RestartTimer();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            var byebiedibye =
                PlaySound(Settings.NarratorVoKeys.BibBibbityByeBye);
            while (byebiedibye.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            InactivityService.RestartTimer();
            InactivityService.PauseTimer(true);

            GameAudioService.Stop("DROLA_Projector_SFX_V4", false);
            GameAudioService.Play("DROLA_Outro_ProjectorOff_SFX_010720");

            // Completion is reported only after the outro coroutine finishes and the music has
            // been stopped.
            yield return _coroutineService.WaitUntilDone(_coroutineService.Run(WorldController.PlayOutro()));

            GameAudioService.Stop("DROLA_IntroOutro_Music_010720", true);
            GameEnd(new GameEndedEventArgs(GameEndType.Completed));
        }

        #region MidSection

        /// <summary>
        /// Replay title page: voices sentence 0 again and prompts for the next button. That tap
        /// moves to page 1, which replays the page-1 tutorial line.
        /// </summary>
        private IEnumerator<float> PlaySubsequentTitleSequence()
        {
            InactivityService.RestartTimer();

            yield return _coroutineService.WaitUntilDone(_coroutineService.Run(PlaySplitAudio(Settings.Sentences[0])));

            InactivityService.RestartTimer();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            var goToFirstPage =
                PlaySound(Settings.NarratorVoKeys.LetsGoToTheFirstPage);
            while (goToFirstPage.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            InactivityService.RestartTimer();

            WorldController.HelpingHand.Show(WorldController.ProjectorController.FFButton.position, true);
            WorldController.ProjectorController.ToggleFFButton(false);
            _ffButtonEnabled = true;
        }

        /// <summary>
        /// Celebrates the finished story with three lines, raises the replay dialogue and points at
        /// the yes button.
        /// </summary>
        private IEnumerator<float> PlayPopupSequence()
        {
            InactivityService.RestartTimer();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            var youDidIt =
                PlaySound(Settings.NarratorVoKeys.WeDidIt);
            while (youDidIt.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            var hipHippity =
                PlaySound(Settings.NarratorVoKeys.HipHippityHurray);
            while (hipHippity.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            InactivityService.RestartTimer();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            var storySpecificVO =
                PlaySound(Settings.NarratorVoKeys.StorySpecificNanoLiked);
            while (storySpecificVO.State != PromiseState.Resolved)
            {
                yield return 0;
            }

            InactivityService.RestartTimer();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            // Set before the dialogue rises, so an inactivity prompt from here on asks for the yes
            // button.
            _endDialogueVisible = true;

            PlaySound("Window_Up_SFX");
            WorldController.ProjectorController.ActivateEndDialogue();

            yield return _coroutineService.WaitForSeconds(_delayBetweenVO);

            // This line is not awaited; the hand appears while it plays.
            PlaySound(Settings.NarratorVoKeys.LetsReadTheStoryAgain);
            WorldController.HelpingHand.Show(WorldController.YesButton.gameObject.transform.position, true);


            InactivityService.RestartTimer();
        }

        #endregion

        #endregion

        #region Utility Methods

        /// <summary>
        /// Returns the audio service's promise, which the sequences poll until it is resolved.
        /// </summary>
        private IPromise PlaySound(string soundToPlay)
        {
            return GameAudioService.Play(soundToPlay);
        }

        /// <summary>
        /// Snapshot used by ReenableInputs; calling ReenableInputs without a prior snapshot
        /// restores the field defaults, which are all false.
        /// </summary>
        private void SaveInputState()
        {
            _earButtonInputState = _earButtonEnabled;
            _ffButtonInputState = _ffButtonEnabled;
            _sliderControllerInputState = _sliderController.AllowInputs;
        }

        /// <summary>
        /// Turns off the ear, next and slider inputs, passing true to both toggles as the other
        /// lockouts in this class do.
        /// </summary>
        private void DisableAllInputs()
        {
            _earButtonEnabled = false;
            _ffButtonEnabled = false;
            _sliderController.AllowInputs = false;
            WorldController.ProjectorController.ToggleFFButton(true);
            WorldController.ProjectorController.TogglePlayButton(true);
        }

        /// <summary>
        /// Restores the snapshot, with the toggles given the negated flags to match the convention
        /// used elsewhere.
        /// </summary>
        private void ReenableInputs()
        {
            _earButtonEnabled = _earButtonInputState;
            _ffButtonEnabled = _ffButtonInputState;
            _sliderController.AllowInputs = _sliderControllerInputState;
            WorldController.ProjectorController.ToggleFFButton(!_ffButtonInputState);
            WorldController.ProjectorController.TogglePlayButton(!_earButtonInputState);
        }


        /// <summary>
        /// Stamps the drag start time for SliderEndEvent and logs the current sentence's words,
        /// split the same way as in PlaySplitAudio.
        /// </summary>
        private void SliderStartEvent()
        {
            _sliderStartTime = Time.time;

            var sentenceWords = Settings.Sentences[_sentenceCounter].Replace(".", string.Empty).Split(' ');

            var sliderStartEvent = new Slider_Start()
            {
                SentenceWords = sentenceWords
            };
            LearningAnalyticsService.AddAnalyticsEvent(sliderStartEvent);

            WorldController.ProjectorController.ToggleReadOutLoudIcon(true);
        }

        /// <summary>
        /// Duration is the drag time in milliseconds. A drag from 5.0 to 7.5 gives 2500, logged
        /// next to the last narration length.
        /// </summary>
        private void SliderEndEvent()
        {
            var sliderEndEvent = new Slider_End()
            {
                Duration = (long) ((Time.time - _sliderStartTime) * 1000),
                SentenceDuration = _audioDuration,
            };

            LearningAnalyticsService.AddAnalyticsEvent(sliderEndEvent);
        }

        #endregion

        #region LDIP Methods

        /// <summary>
        /// These three return already-resolved promises.
        /// </summary>
        private IPromise PlayCaSequence()
        {
            return Promise.Resolved();
        }

        private IPromise CompleteCaSequence()
        {
            return Promise.Resolved();
        }

        private IPromise PlayWaSequence()
        {
            return Promise.Resolved();
        }

        #endregion

        /// <summary>
        /// The timer stays paused while the prompt plays; PlayInactivity unpauses it after the
        /// prompt ends.
        /// </summary>
        protected override IPromise OnInactiveThresholdReached()
        {
            InactivityService.PauseTimer(true);
            _coroutineService.Run(PlayInactivity());
            return Promise.Resolved();
        }

        /// <summary>
        /// Chooses one prompt in priority order: the replay dialogue, the next button on the end
        /// page, the next button on a story page, the slider after a listen, then the ear button.
        /// It logs the choice as IP_ followed by the voice key.
        /// </summary>
        private IEnumerator<float> PlayInactivity()
        {
            InactivityPromptEvent inactivityPromptEvent = null;
            if (_endDialogueVisible)
            {
                var inactivity =
                    PlaySound(Settings.NarratorVoKeys.TapYesToReadTheStoryAgain);
                inactivityPromptEvent = new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.TapYesToReadTheStoryAgain}", InactivityService.InactivityTimer);
                while (inactivity.State != PromiseState.Resolved)
                {
                    yield return 0;
                }

                WorldController.HelpingHand.Show(WorldController.YesButton.gameObject.transform.position, true);
            }
            else if (_sentenceCounter == Settings.Sentences.Length && _ffButtonEnabled)
            {
                var inactivity =
                    PlaySound(Settings.NarratorVoKeys.TapTheArrowButton);
                inactivityPromptEvent = new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.TapTheArrowButton}", InactivityService.InactivityTimer);
                while (inactivity.State != PromiseState.Resolved)
                {
                    yield return 0;
                }

                WorldController.HelpingHand.Show(WorldController.ProjectorController.FFButton.position, true);
            }
            else if (_ffButtonEnabled)
            {
                var inactivity =
                    PlaySound(Settings.NarratorVoKeys.TapTheArrowButtonToGoToTheNextPage);
                inactivityPromptEvent = new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.TapTheArrowButtonToGoToTheNextPage}", InactivityService.InactivityTimer);
                while (inactivity.State != PromiseState.Resolved)
                {
                    yield return 0;
                }

                WorldController.HelpingHand.Show(WorldController.ProjectorController.FFButton.position, true);
            }
            else if (_sliderController.AllowInputs && _tappedEarButtonOnce)
            {
                if (_echoMode == true)
                {
                    var inactivity = PlaySound(Settings.NarratorVoKeys.DragTheSliderAndReadOutLoud);
                    inactivityPromptEvent = new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.DragTheSliderAndReadOutLoud}", InactivityService.InactivityTimer);
                    while (inactivity.State != PromiseState.Resolved)
                    {
                        yield return 0;
                    }
                }

                else
                {
                    var inactivity = PlaySound(Settings.NarratorVoKeys.DragTheSliderAndReadOutLoudWithMe);
                    inactivityPromptEvent = new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.DragTheSliderAndReadOutLoudWithMe}", InactivityService.InactivityTimer);
                    while (inactivity.State != PromiseState.Resolved)
                    {
                        yield return 0;
                    }
                }

                // The drag demonstration is started only when the helping hand is not already
                // showing.
                if (WorldController.HelpingHand.IsVisible == false)
                {

                    WorldController.HelpingHand.TweenFromTo(WorldController.ProjectorController.Slider.position,
                        WorldController.ProjectorController.SliderEndPosition.position, 2f, true, true);
                }
            }
            else if (_earButtonEnabled == true)
            {
                var inactivity =
                    PlaySound(Settings.NarratorVoKeys.TapTheEarButtonToHearMeRead);
                inactivityPromptEvent = new InactivityPromptEvent($"IP_{Settings.NarratorVoKeys.TapTheEarButtonToHearMeRead}", InactivityService.InactivityTimer);
                while (inactivity.State != PromiseState.Resolved)
                {
                    yield return 0;
                }

                WorldController.HelpingHand.Show(WorldController.ProjectorController.EarButton.transform.position, true);
            }
            // The timer is unpaused whichever branch ran, including when none matched.
            InactivityService.PauseTimer(false);
            LearningAnalyticsService.AddAnalyticsEvent(inactivityPromptEvent);
        }

        /// <summary>
        /// Every word's text controller gets the audio, inactivity, reading-activity, coroutine and
        /// analytics services.
        /// </summary>
        private void SetupServicesForTappableWords()
        {
            foreach (var controller in WorldController.ProjectorController.TextControllers)
            {
                controller.SetService(GameAudioService, InactivityService, ReadingActivityService, _coroutineService, LearningAnalyticsService);
            }
        }

        private void SetupSliderActivityService()
        {
            // The slider receives this controller as well as the reading-activity and analytics
            // services.
            WorldController.SliderController.SetServices(ReadingActivityService, LearningAnalyticsService,this);
        }

        private void DisableHelpingHand()
        {
            WorldController.HelpingHand.Hide();
        }

        /// <summary>
        /// Stops each of the five voice lines PlayInactivity can play, without stopping other
        /// audio.
        /// </summary>
        private void StopInactivityAudio()
        {
            GameAudioService.Stop(Settings.NarratorVoKeys.TapTheEarButtonToHearMeRead, false);
            GameAudioService.Stop(Settings.NarratorVoKeys.DragTheSliderAndReadOutLoudWithMe, false);
            GameAudioService.Stop(Settings.NarratorVoKeys.DragTheSliderAndReadOutLoud, false);
            GameAudioService.Stop(Settings.NarratorVoKeys.TapTheArrowButtonToGoToTheNextPage, false);
            GameAudioService.Stop(Settings.NarratorVoKeys.TapTheArrowButton, false);
        }

        /// <summary>
        /// Logs a tap on the read-aloud icon with false passed as the second argument.
        /// </summary>
        private void OnReadingOutLoudPressed()
        {
            LearningAnalyticsService.LogTap(new Vector2(Input.mousePosition.x, Input.mousePosition.y), false, "reading_icon");
        }

        /// <summary>
        /// When the component is destroyed, Dispose is called.
        /// </summary>
        private void OnDestroy()
        {
            Dispose();
        }
    }
}
