/*
 * Runs a whole game session, from loading content through the rounds to the outro. SetupGame
 * shuffles the round data and then runs its setup steps one after another: two waves of parallel
 * content loads, board setup with the created blurts, and prerendering. StartGame resumes the
 * music and starts a chain of steps: blurts drop in, the disco intro plays, phonemes are taught if
 * needed, and then rounds are played one at a time by a recursive chain. Each round's score is
 * added to Score and its summary to _summary, which EndGameSession reports. Pause and resume
 * freeze and restore the animators, walkers, playing particle systems and disco lights.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Animals;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.TextCore;
using Random = UnityEngine.Random;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    /// <summary>
    /// Primary game controller.
    /// </summary>
    internal class SoundSliderGameplayController : GameplayController<
        SoundSliderGameplayControllerSettings, SoundSliderGameDataPayload>
    {
        
        // Instantiated
        private List<ISoundSliderBlurt> _blurts = new List<ISoundSliderBlurt>();

        /// <summary>
        /// Holds the tile of every blurt created, in creation order. It keeps all of them for the
        /// outro even after _blurts has been trimmed.
        /// </summary>
        private List<ISoundSliderTile> _tilesRef = new List<ISoundSliderTile>();
        /// <summary>
        /// One round per round played, in play order, so _rounds[_roundIndex] is always the current
        /// round once PlayRound has added it.
        /// </summary>
        private List<ISoundSliderRound> _rounds = new List<ISoundSliderRound>();
        /// <summary>
        /// Starts at -1 so the first TryNextRound call increments it to 0.
        /// </summary>
        private int _roundIndex = -1;

        // External
        [Inject]
        private IBlurtFactory _blurtFactory;

        [Inject]
        private ITileFactory _tileFactory;

        [Inject]
        private ISoundSliderAudioManager _audioManager;

        [Inject]
        private IDiscoLightUpdateService _discoService;

        [Inject]
        private SoundSliderAudio _audioKeys;

        [Inject] private IGameActivityService _gameActivityService;

        [Inject]
        private IPreRenderer _prerenderer;

        [Inject]
        private IWalkerUpdateService _walkService;

        private SoundSliderBoard _gameBoard;
        private Camera _camera;
        private SoundSliderTeachingToken _teachingTokenPrefab;
        private Color _environmentColor;
        /// <summary>
        /// One summary is added each time a round's promise resolves; EndGameSession sends these as
        /// the scoring payload.
        /// </summary>
        private List<SoundSliderRoundSummary> _summary = new List<SoundSliderRoundSummary>();
        /// <summary>
        /// Filled by OnPause with only the systems it actually paused; OnResume restarts exactly
        /// these and clears the list.
        /// </summary>
        private List<ParticleSystem> _pausedParticleSystems = new List<ParticleSystem>();

        #region Setup Assets

        protected override IPromise SetupGame()
        {
            _gameBoard = FindObjectOfType<SoundSliderBoard>();

            _camera = GetComponentInChildren<Camera>();

            // The shuffle must happen before CreateBlurts, which pairs blurt i with RoundData[i],
            // so shuffling changes both the round order and which blurt matches each round.
            GameData.RoundData.Shuffle();

            // Binds the shuffled data so that objects injected later from this container can
            // receive it.
            Container.Bind<SoundSliderGameDataPayload>(GameData);
            SetAmbientLighting("695E5B", AmbientMode.Flat);

            Score = 0;

            // Each step starts only after the previous one resolves. SetupDisco needs the board
            // found above, SetupGameBoard needs the blurts made in the second wave, and
            // PreloadAssets needs both blurts and tiles.
            return PromiseUtilities.Sequence(LoadFirstWave, LoadSecondWave, SetupGameBoard, PreloadAssets);
        }

        /// <summary>
        /// Starts every load at once and resolves when all of them resolve. The audio data comes
        /// from a named asset bundle payload; the rest are loaded by name from ContentSet.
        /// </summary>
        private IPromise LoadFirstWave()
        {
            var audioDataPayload = new RuntimeContentItemPayload("SoundSlider_AudioData", "SoundSlider_AudioData",
                "SoundSlider-CoreAssets", "AssetBundle");

            var promiseList = new List<IPromise>();
            promiseList.Add(ContentLoadingService.LoadContentItem<TextAsset>(audioDataPayload).
                Then<IPromise>(LoadAudioData));

            promiseList.Add(ContentLoadingService.LoadContentItem<TileSetupInfo>(ContentSet, "TileSetupInfo").
                Then(InitTileFactory));

            promiseList.Add(ContentLoadingService.LoadContentItem<DiscoTileStyleGuide>(ContentSet, "DiscoTileStyleGuide").
                Then(SetupDisco));

            promiseList.Add(ContentLoadingService.LoadContentItem<AnimalLettersContainer>(ContentSet, "AnimalLettersContainer").Then(animalContainer =>
            {
                Container.Bind(animalContainer);
            }));

            promiseList.Add(ContentLoadingService.LoadContentItem<AnimalMeshContainer>(ContentSet, "AnimalMeshContainer").Then(animalContainer =>
            {
                Container.Bind(animalContainer);
            }));
            
            // Animated Phoneme Container
            if (GameData.IsSoundSliderV2)
            {
                var payload = new RuntimeContentItemPayload("AnimatedLettersContainer", "AnimatedLettersContainer",
                    "SoundSlider-CoreAssetsV2", "AssetBundle");

                promiseList.Add(ContentLoadingService.LoadContentItem<AnimalLettersContainer>(payload).Then(animatedPhonemeContainer =>
                {
                    // Both bindings are of type AnimalLettersContainer, so the "Phonemes" category
                    // keeps this V2 container apart from the uncategorised one bound above.
                    Container.Bind(animatedPhonemeContainer).WithCategory("Phonemes");
                }));
            }       
                       
            return PromiseUtilities.All(promiseList);
        }

        /// <summary>
        /// Blurt setup is always loaded. The teaching token prefab is loaded only when phonemes are
        /// taught, so _teachingTokenPrefab stays null otherwise; Teaching returns early in exactly
        /// that case.
        /// </summary>
        private IPromise LoadSecondWave()
        {
            var promiseList = new List<IPromise>
            {
                ContentLoadingService.LoadContentItem<BlurtSetupInfo>(ContentSet, "BlurtSetupInfo").
                    Then<IPromise>(CreateBlurts)
            };

            if (GameData.ShouldTeachPhonemes)
            {
                promiseList.Add(ContentLoadingService.LoadContentItem<GameObject>(ContentSet,"TeachingToken").Then(token =>
                {
                    _teachingTokenPrefab = token.GetComponent<SoundSliderTeachingToken>();
                }));
            }

            return PromiseUtilities.All(promiseList);
        }

        /// <summary>
        /// The board is injected before Init so its injected fields are set when Init uses the
        /// blurt list.
        /// </summary>
        private IPromise SetupGameBoard()
        {
            Injector.Inject(_gameBoard);
            _gameBoard.Init(_blurts);
            return Promise.Resolved();
        }

        /// <summary>
        /// Prerenders every blurt, its tile, the board and the scene root in parallel. The foreach
        /// casts each ISoundSliderBlurt to SoundSliderBlurt, so every entry must be of that class.
        /// </summary>
        private IPromise PreloadAssets()
        {
            var prerenderTargets = new List<IPromise>();
            foreach (SoundSliderBlurt blurt in _blurts)
            {
                prerenderTargets.Add(_prerenderer.PreRender(blurt));
                prerenderTargets.Add(_prerenderer.PreRender(blurt.Tile));
            }

            prerenderTargets.Add(_prerenderer.PreRender(_gameBoard));
            prerenderTargets.Add(_prerenderer.PreRender(Entity.Scene.GameObject));
            return PromiseUtilities.All(prerenderTargets);
        }

        #endregion Setup Assets

        #region First Wave Callbacks


        /// <summary>
        /// Fills the injected _audioKeys object in place from the JSON text; every later audio call
        /// reads its keys. The music is started and paused straight away so StartGame only has to
        /// unpause it, and the music channel is set to 0.75.
        /// </summary>
        private IPromise LoadAudioData(TextAsset textAsset)
        {
            JsonConvert.PopulateObject(textAsset.text, _audioKeys);
            GameAudioService.Play(_audioKeys.Music);
            GameAudioService.Pause(_audioKeys.Music,true);
            GameAudioService.SetVolumeForChannel(GameAudioOutputChannel.Music,0.75f);
            return Promise.Resolved();
        }

        /// <summary>
        /// Runs in the first wave using the board found in SetupGame. It starts intro patterns on
        /// disco groups 0 and 1, which PlayIntroDisco later replaces with other patterns.
        /// </summary>
        private IPromise SetupDisco(DiscoTileStyleGuide styleGuide)
        {
            _discoService.Init(_gameBoard.DiscoTileGroupControllers, styleGuide);
            _discoService.StartTargetGroupWithNewIntroPattern(0, 0);
            _discoService.StartTargetGroupWithNewIntroPattern(1, 1);
            return Promise.Resolved();
        }
        #endregion First Wave Callbacks

        #region Second Wave Callbacks
        /// <summary>
        /// Creates one blurt per round. The material entries are shuffled, and entry i gives blurt
        /// i both its material and the key passed to Setup, so there must be at least as many
        /// entries as rounds. Each blurt starts with interactions off, and its tile is kept in
        /// _tilesRef.
        /// </summary>
        private IPromise CreateBlurts(BlurtSetupInfo blurtSetupInfo)
        {
            Injector.Inject(blurtSetupInfo);
            blurtSetupInfo.Init(transform);
            Container.Bind(blurtSetupInfo.PhonemeToTextData);

            _blurtFactory.Setup(blurtSetupInfo);

            // Shuffle the materials.
            blurtSetupInfo.MaterialsMap.Entries.Shuffle();

            for (int i = 0; i < GameData.RoundData.Length; i++)
            {
                var blurt = _blurtFactory.Create<SoundSliderBlurt>(Vector3.zero);
                blurt.SetMaterial(blurtSetupInfo.MaterialsMap.Entries[i].Value);
                blurt.Setup(GameData.RoundData[i].Target, _camera, blurtSetupInfo.MaterialsMap.Entries[i].Key);
                blurt.AllowInteractions = false;
                _blurts.Add(blurt);
                _tilesRef.Add(blurt.Tile);
            }

            return Promise.Resolved();
        }

        private IPromise InitTileFactory(TileSetupInfo tileSetupInfo)
        {
            Injector.Inject(tileSetupInfo);
            tileSetupInfo.Init(transform);
            _tileFactory.Setup(tileSetupInfo);
            return Promise.Resolved();
        }

        #endregion Second Wave Callbacks

        #region Start

        /// <summary>
        /// PlayGame's promise is not returned, so StartGame resolves at once while the game chain
        /// runs on its own.
        /// </summary>
        protected override IPromise StartGame()
        {
            GameAudioService.Pause(_audioKeys.Music,false);
            PlayGame();
            return Promise.Resolved();
        }

        private IPromise PlayGame()
        {
            return PromiseUtilities.Sequence(
                BringInBlurts,
                PlayIntroDisco,
                Teaching,
                TryNextRound
            );
        }
        /// <summary>
        /// The welcome line plays only when the first round is V2 and the mechanical tutorial is
        /// forced, and it is not awaited. The step always lasts a fixed 4 seconds.
        /// </summary>
        private IPromise PlayIntroDisco()
        {
            if (GameData.RoundData[0].IsSoundSliderV2)
            {
                if (GameData.ForceMechanicalTutorial)
                {
                    _audioManager.Play(_audioKeys.WelcomeBackToSoundSliderLetsMatchSoundsToTheirLetters);
                }
            }

            _discoService.StartTargetGroupWithNewIntroPattern(0, 2);
            _discoService.StartTargetGroupWithNewIntroPattern(1, 3);
            _gameBoard.TurnOnLight();
            return WaitPromiseService.Run(4f);
        }

        /// <summary>
        /// Plays rounds one at a time by chaining back to itself. With 3 rounds, the index goes 0,
        /// 1, 2; after round 2 the check 2 &lt; 2 fails and the outro runs. If RoundData is empty,
        /// -1 &lt; -1 fails and the outro plays at once. From the second round on, the front blurt
        /// is removed before the round starts.
        /// </summary>
        private IPromise TryNextRound()
        {
            if (_roundIndex < GameData.RoundData.Length - 1)
            {
                _roundIndex++;
                if( _roundIndex > 0)
                    _blurts.RemoveAt(0);

                return PlayRound()
                    .Chain(() => { 
                        // The score is read after the round resolves. LetsTryAnotherOne plays
                        // between rounds but not after the last one.
                        Score += _rounds[_roundIndex].Score;
                        if (_roundIndex < GameData.RoundData.Length - 1)
                            return _audioManager.PlayWithDelays(_audioKeys.LetsTryAnotherOne);
                        return Promise.Resolved();
                    })
                    .Chain(TryNextRound);
            }

            return PlayOutro().Chain(ExitGame);
        }

        /// <summary>
        /// A new teaching object is injected and played each call. It uses the prefab loaded in
        /// LoadSecondWave, which is only loaded under the same ShouldTeachPhonemes condition.
        /// </summary>
        private IPromise Teaching()
        {
            if (!GameData.ShouldTeachPhonemes)
            {
                return Promise.Resolved();
            }

            ISoundSliderTeaching teaching = new SoundSliderTeaching();

            Injector.Inject(teaching);
            return teaching.Play(GameData.TeachingPhonemes, _camera, _teachingTokenPrefab,
                GameData.ForceMechanicalTutorial);
        }
        
        /// <summary>
        /// The intro sound is scheduled 1.6 seconds ahead and not awaited. Each blurt drops with
        /// its index and a delay rising by 0.2, so blurt 3 gets 0.6. The step always waits 3
        /// seconds, whatever the number of blurts.
        /// </summary>
        private IPromise BringInBlurts()
        {
            WaitPromiseService.Run(1.6f).Then(() => { _audioManager.Play(_audioKeys.SFX_Intro); });

            float offset = 0f;
            for (int i = 0; i < _blurts.Count; i++)
            {
                _blurts[i].DropIn(i, offset);
                offset += 0.2f;
            }           
            
            _gameBoard.PlayCameraIntro();
            
            return WaitPromiseService.Run(3f);
        }

        /// <summary>
        /// The mechanical tutorial applies only to the first round, and only when forced. A target
        /// counts as previously seen if any earlier round had the same letter: for letters s, m, s,
        /// round 2 is marked seen. The round is added to _rounds before playing, so TryNextRound
        /// can index it, and its summary is added after it resolves.
        /// </summary>
        private IPromise PlayRound()
        {
            ISoundSliderRound round = new SoundSliderRound();
            Injector.Inject(round);

            bool isMechanicalTutorial = GameData.ForceMechanicalTutorial && _roundIndex == 0;
            
            // Determining if it Had a previously seen target. 
            bool isPreviouslySeenTarget = false;
            string targetLetter = GameData.RoundData[_roundIndex].Target.Letter;
            for (int i = 0; i < _roundIndex; i++)
            {
                if (GameData.RoundData[i].Target.Letter == targetLetter)
                {
                    isPreviouslySeenTarget = true;
                    break;
                }
                   
            }
            
            round.Setup(_roundIndex,GameData.RoundData[_roundIndex], _camera, _gameBoard, _blurts, isMechanicalTutorial, isPreviouslySeenTarget);
            _rounds.Add(round);
            return round.Play().Then(() =>
            {
                _summary.Add(round.GetSummary());
            });
        }

        /// <summary>
        /// The game counts as won only if no round scored 0; an empty _rounds also counts as a win.
        /// The camera outro is not awaited. In each branch, PlayOutroAnim resolves at once, the
        /// outro sound is not awaited, the voice line is awaited, and then 3 seconds pass.
        /// </summary>
        private IPromise PlayOutro()
        {
            bool hasWon = true;
            foreach (ISoundSliderRound round in _rounds)
                if (round.Score == 0)
                {
                    hasWon = false;
                    break;
                }

            _gameBoard.PlayCameraOutro();

            if (hasWon)
            {
                return PromiseUtilities.Sequence(() => PlayOutroAnim(true),
                    () =>{
                        _audioManager.PlayWithDelays(_audioKeys.SFX_WinOutro);
                        _discoService.StartTargetGroupWithNewOutroPattern(0, 4);
                        _discoService.StartTargetGroupWithNewOutroPattern(1, 5);
                        
                        // The win voice line depends on whether the first round is V2.
                        if(!GameData.RoundData[0].IsSoundSliderV2)
                            return _audioManager.PlayWithDelays(_audioKeys.WhoaWayToGoYouWonTheGame);
                            
                        return _audioManager.PlayWithDelays(_audioKeys.WhoaWayToGoYouFoundAllTheLetterTiles);

                    },
                    () =>
                    {
                        return WaitPromiseService.Run(3f);
                    }
                );
            }
            else
            {
                return PromiseUtilities.Sequence(() => PlayOutroAnim(false),
                    () =>
                    {
                        _audioManager.PlayWithDelays(_audioKeys.SFX_LoseOutro);
                        _discoService.StartTargetGroupWithNewOutroPattern(0, 2);
                        _discoService.StartTargetGroupWithNewOutroPattern(1, 3);
                        return _audioManager.PlayWithDelays(_audioKeys.KeepPracticing);
                    },
                    () =>
                    {
                        return WaitPromiseService.Run(3f);
                    }
                );
            }
        }

        /// <summary>
        /// Fires the Win or Lose trigger on tiles marked Correct, 0.1 seconds apart in _tilesRef
        /// order; correct tiles at positions 0, 2 and 3 fire at 0, 0.1 and 0.2. It resolves at once
        /// without waiting for the triggers.
        /// </summary>
        private IPromise PlayOutroAnim(bool win)
        {
            float timer = 0f;
            string outroAnim = win ? "Win" : "Lose";
            foreach (var tile in _tilesRef)
            {
                if (tile.Correct)
                {
                    WaitPromiseService.Run(timer).Then(() => { tile.SetAnimatorTrigger(outroAnim); });
                    timer += 0.1f;
                }
            }

            return Promise.Resolved();
        }
        private IPromise ExitGame()
        {
            return OnActivityEnd(GameEndType.Complete);
        }
#endregion
        
        /// <summary>
        /// Wraps the round summaries in an adaptive scoring payload, logs it as indented JSON, and
        /// ends the session with the total Score.
        /// </summary>
        protected override void EndGameSession(GameEndedEventArgs quitArgs)
        {
            var data = new AdaptiveScoringDataPayload<SoundSliderRoundSummary>(_summary);
            Debug.Log($"EndActivity: {JsonConvert.SerializeObject(data, Formatting.Indented)}");
            GameSessionService.EndGame(quitArgs, data, Score);
        }

        /// <summary>
        /// The animator list is rebuilt on every pause, so animators created since the last pause
        /// are included. Only particle systems that are active and playing are paused and recorded,
        /// so resume does not start ones that were idle.
        /// </summary>
        public override void OnPause()
        {
            AnimatorsToPause = GetComponentsInChildren<Animator>().ToList();

            _walkService.IsPaused = true;
            base.OnPause();

            foreach (var particleSystem in GetComponentsInChildren<ParticleSystem>())
            {
                if (particleSystem.gameObject.activeSelf && particleSystem.isPlaying)
                {
                    particleSystem.Pause();
                    _pausedParticleSystems.Add(particleSystem);
                }
            }

            _discoService.IsPaused = true;
        }

        /// <summary>
        /// Only the systems recorded in OnPause are restarted; the list is then cleared so the next
        /// pause starts empty.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            _walkService.IsPaused = false;
            foreach (var particleSystem in _pausedParticleSystems)
            {
                particleSystem.Play();
            }

            _pausedParticleSystems.Clear();
            _discoService.IsPaused = false;
        }

        public void UsedOnlyForAOTCodeGeneration()
        {
            _gameActivityService.Cancel(new AdaptiveScoringDataPayload<SoundSliderRoundSummary>(_summary));
            _gameActivityService.End(new AdaptiveScoringDataPayload<SoundSliderRoundSummary>(_summary));
        }
        /// <summary>
        /// The prerenderer is disposed after the base disposal.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _prerenderer.Dispose();
        }
    }
}
