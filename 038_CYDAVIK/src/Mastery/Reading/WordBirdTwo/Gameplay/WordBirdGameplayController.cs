/*
 * Runs one Word Bird reading activity on top of the shared GameplayController. SetupGame loads and
 * wires content in a fixed order: world, tiles, animal letters, timeline map, audio maps, then a
 * pre-render pass. StartGame then chains the intro timeline, a round loop, an outro chosen by
 * score-tree progress, and the exit. The round loop, PlayNextRound, calls itself and reads shared
 * state: the round manager's CurrentRoundIndex, score-tree completion, and the debug theme field.
 * The debug methods force-end the current round so that this loop reacts. OnPause records which
 * audio sources it stopped in a list, and OnResume replays that list and then clears it.
 */
using CYDAVIK.LogServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Timeline;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameWorld;
using CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.Promises.V1.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Animals;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Timeline;
using UnityEngine;
using UnityEngine.Rendering;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    internal class WordBirdGameplayController :
        GameplayController<WordBirdGameplayControllerSettings, WordBirdDataPayload>
    {
        /// <summary>
        /// Provides TotalGameScore when the game completes and EndActivityData when the session is
        /// reported as ended.
        /// </summary>
        [Inject] private IWordBirdScoreService _scoreService;
        [Inject] private ILearningAnalyticsService _learningAnalyticsService;
        
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;

        [Inject] private ITileFactory _tileFactory;
        [Inject] private IBirdHouseController _birdHouseController;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IElkoninBoxController _elkoninBoxController;

        [Inject] private IWordBirdAudioManager _audioManager;
        [Inject] private CYDAVIK.Mastery.Timeline.ITimelineManager _timelineManager;
        [Inject] private ITimelineDynamicTileManager _dynamicTileManager;
        [Inject] private IWordBirdRoundManager _roundManager;

        [Inject] private IWordBirdWorldController _worldController;
        [Inject] private IScoreTreeController _scoreTreeController;
        [Inject] private IWordBirdTileAssetManager _tileAssetManager;
        [Inject] private ITilesetService _tilesetService;

        [Inject] private CYDAVIK.Mastery.Reading.Utilities.IPreRenderer _prerenderer;

        // Used for debugging to jump to a specific house theme
        private TilesetEnum _debugHouseThemeEnum;

        // Keeps track of audio paused, so that they may be resumed later
        private List<AudioSource> _pausedTimelineAudioSources = new List<AudioSource>();

        /// <summary>
        /// Disposes the base controller first, then the score tree, and removes any dynamic
        /// timeline tiles still in the scene.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _scoreTreeController.Dispose();
            _dynamicTileManager.ClearDynamicTiles();
        }
        
        /// <summary>
        /// Sets up the back button to handle corresponding events
        /// </summary>
        /// <returns></returns>
        protected override IPromise SetupBackButton()
        {
            // Builds the PAMQ back-button menu under the scene root. Handlers are attached only
            // after this promise resolves, so button events raised earlier do not reach this
            // controller. Cancel and No both resume play, and Yes ends the activity as a user
            // quit.
            return BackButton.Initialize(MenuType.PAMQ, Entity.Scene.GameObject.transform)
                .Then(() =>
                {
                    BackButton.BackButtonSelected += OnPause;
                    BackButton.CancelButtonSelected += OnResume;
                    BackButton.NoButtonSelected += OnResume;
                    BackButton.YesButtonSelected += () =>
                    {
                        OnActivityEnd(GameEndType.UserQuit);
                    };
                });
        }

        /// <summary>
        /// Sets up the <see cref="WordBirdGameplayController"/> by performing steps to load scene information
        /// and ensure elements in the scene are properly configured for gameplay.
        /// </summary>
        /// <returns></returns>
        protected override IPromise SetupGame()
        {
            // The listed order matters. SetupWorld runs the tileset Init that SetupTiles reads
            // through ActiveTileset. SetupTimelineMap reads _worldController.View.Root, so it must
            // come after the world exists.
            return PromiseUtilities.Sequence(
                SetupWorld,
                SetupTiles,
                SetupAnimalLetters,
                SetupTimelineMap,
                SetupAudioMaps,
                PreRenderAssets
            );
        }

        /// <summary>
        /// Initializes and configures the world view
        /// </summary>
        /// <returns></returns>
        private IPromise SetupWorld()
        {
            // Sets flat, mid-grey ambient light for the scene, given as a hex colour string.
            SetAmbientLighting("A8A8A8", AmbientMode.Flat);
            // Init must run before ActiveTileset is read. Copying ActiveTileset into
            // _debugHouseThemeEnum makes the two equal, so the bird-house swap branch in
            // PlayNextRound stays idle until SwapBirdHouseTheme changes the field.
            _tilesetService.Init();
            _debugHouseThemeEnum = _tilesetService.ActiveTileset;
            
            // The world MVC pair is rooted on this controller's GameObject and sized by the number
            // of rounds in GameData.
            var request = _unityMvcRequestFactory.Create().WithRootGameObject(gameObject);
            return _mvcFactory.Create<IWordBirdWorldController, IWordBirdWorldView>(request)
                .SetupWorld(ContentSet, GameData.RoundData.Count);
        }
        
        /// <summary>
        /// Loads the <see cref="TileSetupInfo"/> for the provided <see cref="ContentSet"/>.
        /// The data in <see cref="TileSetupInfo"/> is used to configure the <see cref="ITileFactory"/> and
        /// initialize the <see cref="IElkoninBoxController"/>
        /// </summary>
        /// <returns></returns>
        private IPromise SetupTiles()
        {
            var promises = new List<IPromise>();

            // Both content loads are started together, and the returned All promise resolves once
            // both callbacks have run. Inside this callback the setup info is injected and
            // initialised with this transform before the tile factory, the Elkonin boxes and the
            // phoneme animation data consume it.
            promises.Add(ContentLoadingService.LoadContentItem<TileSetupInfo>(ContentSet, "TileSetupInfo")
                .Then(tileSetupInfo =>
                {
                    Injector.Inject(tileSetupInfo);
                    tileSetupInfo.Init(transform);
                    _tileFactory.Setup(tileSetupInfo);
                    _elkoninBoxController.Initialize(tileSetupInfo);
                    _tileAssetManager.SetupNoJumpTilePhonemeAnimationData(tileSetupInfo);
                }));

            promises.Add(ContentLoadingService.LoadContentItem<TextAsset>(ContentSet, "BirdHouseSpecificTileColorData")
                .Then(asset =>
                {
                    _tileAssetManager.SetupBirdHouseSpecificTileColorData(asset.text);
                    // Must follow the line above: the round manager's per-tileset colours depend
                    // on the colour data just parsed from the text asset.
                    _roundManager.SetupTileColorsForBirdHouseConfiguration(_tilesetService.ActiveTileset);
                }));
                
            return PromiseUtilities.All(promises);
        }
        
        /// <summary>
        /// Loads the ContentSet's animal letter audio data
        /// </summary>
        /// <returns></returns>
        private IPromise SetupAnimalLetters()
        {
            var promises = new List<IPromise>();

            // A single load is wrapped in All so this step returns the same promise shape as the
            // other setup steps.
            promises.Add(ContentLoadingService.LoadContentItem<AnimalLettersContainer>(ContentSet, "AnimalLettersContainer")
                .Then(container =>
                {
                    _tileAssetManager.SetupAnimalLettersContainer(container);
                }));

            return PromiseUtilities.All(promises);
        }

        /// <summary>
        /// Loads the <see cref="TimelineMap"/> for the provided <see cref="ContentSet"/>.
        /// Initializes the <see cref="ITimelineManager"/> with this loaded map for Timeline playback.
        /// </summary>
        /// <returns></returns>
        private IPromise SetupTimelineMap()
        {
            var promises = new List<IPromise>();

            promises.Add(ContentLoadingService.LoadContentItem<TimelineMap>(ContentSet, "WordBirdTimelineMap")
                .Then(map =>
                {
                    // Binds the loaded timeline map under the world view root, which SetupWorld
                    // created earlier in the sequence.
                    _timelineManager.Setup(_worldController.View.Root, map);
                }));

            return PromiseUtilities.All(promises);
        }
        
        /// <summary>
        /// Loads the <see cref="WordBirdAudioMap"/> for the narrator VO, and the word bird audio map for the
        /// provided <see cref="ContentSet"/>.
        /// Initializes the <see cref="IWordBirdAudioManager"/> with this loaded map for audio playback.
        /// </summary>
        /// <returns></returns>
        private IPromise SetupAudioMaps()
        {
            var promises = new List<IPromise>();

            // All five audio maps load in parallel. Each one is registered under the same key as
            // its content item name.
            promises.Add(ContentLoadingService.LoadContentItem<WordBirdAudioMap>(ContentSet, "NarratorVoAudioMap")
                .Then(map =>
                {
                    _audioManager.RegisterAudioMap("NarratorVoAudioMap", map);
                }));
            
            promises.Add(ContentLoadingService.LoadContentItem<WordBirdAudioMap>(ContentSet, "PhonemeAudioMap")
                .Then(map =>
                {
                    _audioManager.RegisterAudioMap("PhonemeAudioMap", map);
                }));
            
            promises.Add(ContentLoadingService.LoadContentItem<WordBirdAudioMap>(ContentSet, "ChickadeeAudioMap")
                .Then(map =>
                {
                    _audioManager.RegisterAudioMap("ChickadeeAudioMap", map);
                }));
            
            promises.Add(ContentLoadingService.LoadContentItem<WordBirdAudioMap>(ContentSet, "SoundEffectsAudioMap")
                .Then(map =>
                {
                    _audioManager.RegisterAudioMap("SoundEffectsAudioMap", map);
                }));

            promises.Add(ContentLoadingService.LoadContentItem<WordBirdAudioMap>(ContentSet, "TileWordAudioData")
                .Then(map =>
                {
                    _audioManager.RegisterAudioMap("TileWordAudioData", map);
                }));

            return PromiseUtilities.All(promises);
        }

        /// <summary>
        /// Begins gameplay by executing the game logic, in sequence, with the proper sounds and timelines
        /// </summary>
        /// <returns></returns>
        protected override IPromise StartGame()
        {
            // Turns off bird-house input before the intro plays, so taps during the opening
            // timeline do nothing.
            ToggleAllInteractivity(false);
            
            // The gameplay sequence is started but not returned. StartGame resolves at once and
            // does not wait for the game to finish; the game ends later through ExitGame.
            PromiseUtilities.Sequence(new List<Func<IPromise>>
            {
                PlayIntro,
                PlayNextRound,
                PlayOutro,
                ExitGame
            });
            return Promise.Resolved();
        }

        /// <summary>
        /// Plays the Game's Intro Timeline.
        /// </summary>
        /// <returns></returns>
        private IPromise PlayIntro()
        {
            var timelineMetadata = new TimelineMetadata();
            
            timelineMetadata.MuteList = new List<string>();
            // Random.Range with integer bounds excludes the maximum, so rand is 0 or 1. A value of
            // 0 mutes the Var2 narrator and chickadee sources so Var1 plays, and 1 does the
            // reverse. The default label shares the case 1 branch.
            var rand = UnityEngine.Random.Range(0, 2);
            switch (rand)
            {
                case 0:
                    timelineMetadata.MuteList.Add("Narrator Intro Var2 Audio Source");
                    timelineMetadata.MuteList.Add("Chickadee Intro Var2 Audio Source");
                    break;
                
                case 1:
                default:
                    timelineMetadata.MuteList.Add("Narrator Intro Var1 Audio Source");
                    timelineMetadata.MuteList.Add("Chickadee Intro Var1 Audio Source");
                    break;
            }


            // Once the intro timeline finishes, the dynamic tiles it spawned are cleared before
            // the first round begins.
            return _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.Intro, timelineMetadata, true)
                .Chain(() =>
                {
                    // Remove dynamic tiles from the intro
                    _dynamicTileManager.ClearDynamicTiles();
                    return Promise.Resolved();
                });
        }

        /// <summary>
        /// Execute a <see cref="WordBirdRound"/> and play the round's transition
        /// </summary>
        /// <returns></returns>
        private IPromise PlayNextRound()
        {
            // After each round, one of three paths is taken. First, a pending debug theme swaps
            // the house and replays the same index. Second, if rounds remain and the score tree is
            // incomplete, the index advances and the loop recurses. Otherwise the promise resolves
            // and the outro follows. Example: with 3 rounds the indices run 0, 1, 2; at 2 the test
            // 2 < 2 fails and the loop stops.
            return PlayRound().
                Chain(() =>
                {
                    // Because CurrentRoundIndex is not incremented on this path, the round that
                    // was force-ended is replayed in the new house theme.
                    if (_tilesetService.ActiveTileset != _debugHouseThemeEnum)
                    {
                        return _worldController.SwapBirdHouse(_debugHouseThemeEnum)
                            .Chain(RoundTransition)
                            .Chain(PlayNextRound);
                    }

                    // Completing the score tree ends the loop early, even when round data remains.
                    if (_roundManager.CurrentRoundIndex < GameData.RoundData.Count - 1 &&
                        !_scoreTreeController.DidCompleteScoreTree())
                    {
                        // The index is advanced before the transition so that PlayRound reads the
                        // next entry in GameData.RoundData.
                        _roundManager.CurrentRoundIndex++;
                        return RoundTransition().Chain(PlayNextRound);
                    }
                    
                    return Promise.Resolved();
                });
        }

        /// <summary>
        /// Play the Game's Outro Timeline.
        /// </summary>
        /// <returns></returns>
        private IPromise PlayOutro()
        {
            // Helps trigger the animation for the score tree to start swinging
            _worldController.ToggleScoreTree(true);

            // The maximum is how many nests the tree holds, and the current count is how many
            // tiles were earned. Both outro branches use them to hide the unused nests.
            var maxNestNumber = _scoreTreeController.GetMaxNumScoreTreeNests();
            var currNestNumber = _scoreTreeController.GetCurrNumScoreTreeTiles();
            
            // Run a different outro depending on the score for this activity
            var outroList = new List<Func<IPromise>>();
            if (_scoreTreeController.DidCompleteScoreTree())
            {
                var metadata = new TimelineMetadata();
                metadata.MuteList = new List<string>();
                
                // We want to mute any nests that are not being played
                for (int i = 1; i <= maxNestNumber; ++i)
                {
                    if (i > currNestNumber)
                    {
                        metadata.MuteList.Add($"Tile {i} Transform");
                        metadata.MuteList.Add($"Tile {i} Animator");
                    }
                }
                
                // PlayTimeline is called here, while the list is being built, not inside the
                // lambda. Both perfect timelines therefore start on these lines, and the Sequence
                // only waits on their promises in order.
                var outroPerfectBase = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.GameOutro_PerfectBase, metadata, false);
                outroList.Add(() => outroPerfectBase);
                
                // The perfect-addition timeline is played with no metadata, so no mutes or clip
                // overrides apply to it.
                var outroPerfectAddition = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.GameOutro_Perfect, null, false);
                outroList.Add(() => outroPerfectAddition);
            }
            else
            {
                // This outro will utilize the timeline settable audio source clips. The Narrator itself
                // will tell the user how many words they got out of X words used
                
                var metadata = new TimelineMetadata();
                metadata.MuteList = new List<string>();
                
                // We want to mute any nests that are not being played
                for (int i = 1; i <= maxNestNumber; ++i)
                {
                    if (i > currNestNumber)
                    {
                        metadata.MuteList.Add($"Tile {i} Transform");
                        metadata.MuteList.Add($"Tile {i} Animator");
                    }
                }
                
                // Narrator: say the word count
                var narratorSayWordCount = new TimelineSettableAudioSourceClip();
                narratorSayWordCount.ClipName = "Narrator Say Word Count";
                // Chooses the narrator line from the earned count. 0 uses the count format with
                // "no", 1 uses the single-word line, and 3 uses the count format with "3".
                switch (currNestNumber)
                {
                    case 0:
                        narratorSayWordCount.AudioClip = _audioManager.GetAudioSource(NarratorVo.NumWordsFormat, "no").clip;
                        break;
                    
                    case 1:
                        narratorSayWordCount.AudioClip = _audioManager.GetAudioSource(NarratorVo.OneWord, "").clip;
                        break;
                    
                    default:
                        narratorSayWordCount.AudioClip = _audioManager.GetAudioSource(NarratorVo.NumWordsFormat, currNestNumber.ToString()).clip;
                        break;
                }
                
                // Tiles: Aww
                var aw = new TimelineSettableAudioSourceClip();
                aw.ClipName = "Tile Fail Aww";
                // A count of 0 or 1 uses the single-tile sound, and 2 or more uses the group
                // sound. The laugh clip below uses the same threshold.
                if (currNestNumber <= 1)
                {
                    aw.AudioClip = _audioManager.GetAudioSource(SoundEffects.ScoreboardSingleFail, "").clip;
                }
                else
                {
                    aw.AudioClip = _audioManager.GetAudioSource(SoundEffects.ScoreboardGroupFail, "").clip;
                }
                
                // Tiles: Giggle
                var laugh = new TimelineSettableAudioSourceClip();
                laugh.ClipName = "Tile Laugh";
                if (currNestNumber <= 1)
                {
                    laugh.AudioClip = _audioManager.GetAudioSource(SoundEffects.TileSingleLaugh, "").clip;
                }
                else
                {
                    laugh.AudioClip = _audioManager.GetAudioSource(SoundEffects.ScoreboardGroupGiggle, "").clip;
                }

                // The three override clips are identified by their ClipName values and are handed
                // to the non-perfect outro timeline.
                metadata.SettableAudioSourceClips = new List<TimelineSettableAudioSourceClip>();
                metadata.SettableAudioSourceClips.Add(narratorSayWordCount);
                metadata.SettableAudioSourceClips.Add(aw);
                metadata.SettableAudioSourceClips.Add(laugh);

                var outroNonPerfect = _timelineManager.PlayTimeline(WordBirdConstants.TimelineKeys.GameOutro_NonPerfect, metadata, false);
                outroList.Add(() => outroNonPerfect);
            }
            
            // Runs the outro promises collected above in list order.
            return PromiseUtilities.Sequence(outroList);
        }

        /// <summary>
        /// Exits the game
        /// </summary>
        /// <returns></returns>
        private IPromise ExitGame()
        {
            // Score is assigned only here in this file. EndGameSession passes Score to
            // GameSessionService, so a session ended by UserQuit reports whatever Score held
            // before.
            Score = _scoreService.TotalGameScore;
            return OnActivityEnd(GameEndType.Complete);
        }
        
        /// <summary>
        /// When quit the app, end the game session.
        /// </summary>
        protected override void EndGameSession(GameEndedEventArgs quitArgs)
        {
            // Wraps the score service's per-activity round data in the adaptive scoring payload
            // sent with the end-of-game event.
            var eventData = new AdaptiveScoringDataPayload<WordBirdRoundScoreDataPayload>(_scoreService.EndActivityData);
            GameSessionService.EndGame(quitArgs, eventData, Score, false);
        }

        /// <summary>
        /// Handles toggling interactivity on/off for all game objects
        /// </summary>
        /// <param name="active"></param>
        private void ToggleAllInteractivity(bool active)
        {
            // Interactivity is switched entirely through the bird-house controller.
            _birdHouseController.ToggleAllInteractivity(active);
        }
        
        #region Debug Methods

        /// <summary>
        /// Debug jump: does nothing when no round is active, and clamps negative input to 0. The
        /// index is set one below the target, and the current round is force-ended; PlayNextRound
        /// then increments the index. Example: with 5 rounds, round 3 sets index 2 and index 3
        /// plays next; round 10 is clamped to index 3, so the last round, index 4, plays next.
        /// </summary>
        public void JumpToRoundNumber(int round)
        {
            if (_roundManager.GetCurrentRound() == null)
            {
                return;
            }

            // -1 zero index
            // -1 using current as O(sub 1) instead of running
            
            if (round < 0) { round = 0; }

            var requestedRound = round - 1;
            var lastRound = GameData.RoundData.Count-1;
            _roundManager.CurrentRoundIndex = requestedRound < lastRound ? requestedRound : lastRound-1;
            _roundManager.GetCurrentRound().ForceEnd();
        }

        public void PrintTileMaterialColorList()
        {  
            // Writes the current round's tile colour through LogError, so it shows at the error
            // log level.
            Debug.LogError("Current Round Tile Color: " + _roundManager.CurrentRoundTileMaterialName);
            var remainingColors = "Remaining Colors: ";
            foreach(var x in _roundManager.GetRemainingTileMaterialList)
            {
                remainingColors += (x + ", ");
            }
            // Removes the trailing two-character separator added after the last colour name.
            remainingColors = remainingColors.Substring(0, remainingColors.Length - 2);
            Debug.LogError(remainingColors);
        }
        
        public void SwapBirdHouseTheme(string theme)
        {
            try
            {
                // Parses the theme name without regard to case. An unknown name makes Enum.Parse
                // throw, which is caught and logged, leaving the current round running. On
                // success, force-ending the round lets PlayNextRound find the mismatch and swap
                // the house.
                _debugHouseThemeEnum = (TilesetEnum) System.Enum.Parse( typeof(TilesetEnum), theme, true );
                _roundManager.GetCurrentRound().ForceEnd();
            }
            catch
            {
                Debug.LogError("Invalid bird house theme string entered.");
            }
        }
        #endregion
        
        #region Pause and Resume
        /// <summary>
        /// Pauses the game, such as during a backbutton event, by pausing all actions, animations and clicking
        /// </summary>
        public override void OnPause()
        {
            // The animator list is rebuilt from the children on every pause, so animators created
            // since the previous pause are included.
            AnimatorsToPause = new List<Animator>(GetComponentsInChildren<Animator>());
            _timelineManager.PauseTimelines();
            _roundManager.TogglePause(true);
            
            // Stop any audio sources that are still playing
            var tileAudio = _worldController.View.TileTimelineOverrideAudioSource;
            // Only sources that are playing are paused and recorded, so resuming never starts a
            // source that was idle.
            if (tileAudio.isPlaying)
            {
                tileAudio.Pause();
                _pausedTimelineAudioSources.Add(tileAudio);
            }
            
            var chickAudio = _worldController.View.ChickadeeTimelineOverrideAudioSource;
            if (chickAudio.isPlaying)
            {
                chickAudio.Pause();
                _pausedTimelineAudioSources.Add(chickAudio);
            }
            
            var narratorAudio = _worldController.View.NarratorTimelineOverrideAudioSource;
            if (narratorAudio.isPlaying)
            {
                narratorAudio.Pause();
                _pausedTimelineAudioSources.Add(narratorAudio);
            }

            // Background music comes from the audio manager rather than the world view, but it is
            // paused and recorded the same way.
            var bgmAudio = _audioManager.GetAudioSource(SoundEffects.BackgroundMusic, "");
            if (bgmAudio.isPlaying)
            {
                bgmAudio.Pause();
                _pausedTimelineAudioSources.Add(bgmAudio);
            }
            
            // The base pause runs after the timelines, rounds and audio are stopped.
            base.OnPause();
        }

        /// <summary>
        /// Resumes the game after back button has been pressed and choices have been made in the back button modal
        /// </summary>
        public override void OnResume()
        {
            // Restarts timelines and round logic before the recorded audio sources are played
            // again.
            _timelineManager.ResumeTimelines();
            _roundManager.TogglePause(false);
            
            // Resume any audio sources that were playing
            foreach (var source in _pausedTimelineAudioSources)
            {
                source.Play();
            }
            
            // Clearing the list keeps a later pause from replaying sources recorded during this
            // one.
            _pausedTimelineAudioSources.Clear();
            base.OnResume();
        }
        #endregion  // Pause and Resume methods
        
        /// <summary>
        /// The transition between rounds is currently just the wait in PlayRoundSequence.
        /// </summary>
        private IPromise RoundTransition()
        {
            return PlayRoundSequence();
        }

        private IPromise PlayRoundSequence()
        {
            // Waits 0.45 seconds through the wait-promise service before the next round starts.
            return _waitPromiseService.Run(0.45f, null);
        }

        /// <summary>
        /// Executes a word bird game Round
        /// </summary>
        /// <returns></returns>
        private IPromise PlayRound()
        {
            // CurrentRoundIndex must be a valid index into GameData.RoundData. StartNewRound loads
            // this round's data before PlayRound runs it.
            var roundData = GameData.RoundData[_roundManager.CurrentRoundIndex];
            _roundManager.StartNewRound(roundData);
            return _roundManager.PlayRound();
        }

        #region Prerender

        /// <summary>
        /// Pre-renders the scene root once as the final setup step, wrapped in All to match the
        /// other setup steps.
        /// </summary>
        IPromise PreRenderAssets()
        {
            var promises = new List<IPromise>();
            promises.Add(_prerenderer.PreRender(Entity.Scene.GameObject));
            return PromiseUtilities.All(promises);
        }
        #endregion
    }
}
