/*
 * Runs a carousel word-reading activity. Setup happens in two promise stages: the audio data loads
 * first, then the scene's photo controller and carousel are found and prepared while the carousel
 * texture, mascot, tiles and disco style guide load in parallel. StartGame starts the music and
 * disco lighting, then plays an intro custom event whose completion starts the round loop. Rounds
 * play one after another through TryNextRound. Each round builds an identify or build round object
 * from its mode and adds its summary and score to the totals. After the last round the physics
 * layer settings are reversed and the activity ends, and EndGameSession reports the collected
 * summaries with the score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio.Models;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.CustomEventSystem;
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
using Object = UnityEngine.Object;
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    public class TwirlyWordsGameplayController : GameplayController<TwirlyWordsGameplayControllerSettings, TwirlyWordsGameDataPayload>
    {
        [Inject] private IInjector _injector;
        [Inject] private IGameAudioService _audioManager;
        [Inject] private ITwirlyWordsInactivityService _twirlyWordsInactivityService;
        [Inject] private IAnimatedTextureFactory _animatedTextureFactory;
        [Inject] private IGameActivityService _gameActivityService;
        [Inject] private IWalkerUpdateService _walkService;
        [Inject] private IDiscoLightUpdateService _discoService;
        [Inject] private IHelpingHandService _helpingHand;

        private Camera _camera;
        private TwirlyWordsGameDataPayload TwirlyWordsGameData;
        private TileSetupInfo _tileSetupInfo;
        private Carousel _carousel;
        private ITwirlyWordsRound _currentRound;
        /// <summary>
        /// Starts at -1 so that the first TryNextRound increments it to 0 before PlayRound reads
        /// Rounds[_roundIndex].
        /// </summary>
        private int _roundIndex = -1;
        private GameAudioData _gameAudioData;
        private GameCustomEventAssetReference _eventReference;
        /// <summary>
        /// Gets one entry for each finished round in SaveRoundSummary and is serialized once, in
        /// EndGameSession.
        /// </summary>
        private List<TwirlyWordsRoundSummary> _summary = new List<TwirlyWordsRoundSummary>();
        private TwirlyWordsPhotoController _photoController;
        private GameSoundPromise _music;
        private ITwirlyWordsLearningAnalyticsReporter _gameAnalyticsBuilder;

        private const int _onPatternCount = 2;
        /// <summary>
        /// Exclusive upper bound for the random gameplay pattern, so StartIdlePatternEnum picks
        /// target 0, 1 or 2.
        /// </summary>
        private const int _idlePatternCount = 3;

        /// <summary>
        /// The first stage loads only GameAudioData, and SetupGamePart2 is chained to run once it
        /// resolves. By then the audio data has been deserialized, handed to the inactivity service
        /// and bound into Container.
        /// </summary>
        protected override IPromise SetupGame()
        {
            TwirlyWordsGameData = GameData;
            SetAmbientLighting("A1A8B7", AmbientMode.Flat);
            _camera = this.GetComponentInChildren<Camera>();

            _eventReference = GetComponent<GameCustomEventAssetReference>();

            _gameAnalyticsBuilder = new TwirlyWordsLearningAnalyticsReporter();
            Injector.Inject(_gameAnalyticsBuilder);

            // IgnoreLayerCollision defaults to ignoring, so this turns off collisions inside
            // GeneralUserLayer1, and the next line passes false to turn collisions inside Default
            // back on. ExitGame sets both the other way.
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("GeneralUserLayer1"), LayerMask.NameToLayer("GeneralUserLayer1"));
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Default"), false);

            var loadTasks = new List<IPromise>
            {
                ContentLoadingService.LoadContentItem<TextAsset>(ContentSet, "GameAudioData").Chain(SetGameAudioData)
            };

            _eventReference.Setup(_injector);

            return PromiseUtilities.All(loadTasks).Chain(SetupGamePart2);
        }

        /// <summary>
        /// The carousel must be found, injected and set up before the loads below, because the
        /// texture, mascot and disco callbacks all call into _carousel.
        /// </summary>
        private IPromise SetupGamePart2()
        {
            _photoController = FindObjectOfType<TwirlyWordsPhotoController>();
            Injector.Inject(_photoController);
            _photoController.Setup();
            _carousel = FindObjectOfType<Carousel>();
            _injector.Inject(_carousel);
            _carousel.Setup(TwirlyWordsGameData.SpeedMultipliers, _camera);

            // Setup Mascot
            string mascotBundleName = $"Mascot_{Settings.Mascot}";
            // For a mascot setting X, this asks for the bundle "Mascot_X" from the
            // "TwirlyWords-XAssets" group, the same group SetupPhotoController later uses for the
            // mascot's photos.
            var mascotPayload = new RuntimeContentItemPayload(mascotBundleName, mascotBundleName, $"TwirlyWords-{Settings.Mascot}Assets", "AssetBundle");

            var loadTasks = new List<IPromise>
            {
                ContentLoadingService.LoadContentItem<Texture>(ContentSet, "CarouselTexture").Then(SetCarouselMaterialTexture),
                ContentLoadingService.LoadContentItem<GameObject>(mascotPayload).Then(SetCarouselMascot),

                ContentLoadingService.LoadContentItem<TileSetupInfo>(ContentSet, "TileSetupInfo").Then(SetupTiles),
                ContentLoadingService.LoadContentItem<DiscoTileStyleGuide>(ContentSet, "DiscoTileStyleGuide").Then(SetupDisco),
            };

            // The four loads run at the same time, and setup completes only when every one of them
            // has resolved.
            return PromiseUtilities.All(loadTasks);
        }

        private IPromise SetupDisco(DiscoTileStyleGuide styleGuide)
        {
            // Relies on _carousel, which SetupGamePart2 assigns before it starts this load.
            _discoService.Init(_carousel.DiscoGroupController, styleGuide);

            return Promise.Resolved();
        }

        private void SetCarouselMaterialTexture(Texture carouselTexture)
        {
            _carousel.SetCarouselMaterialTexture(carouselTexture);
        }

        private void SetCarouselMascot(GameObject mascotPrefab)
        {
            _carousel.CreateMascots(mascotPrefab);
        }

        private IPromise SetupTiles(TileSetupInfo tileSetupInfo)
        {
            // Kept so that StartGame can look up tile materials and animated texture data, and so
            // that each round's Setup receives it.
            _tileSetupInfo = tileSetupInfo;
            _injector.Inject(_tileSetupInfo);
            _tileSetupInfo.Init(transform);
            return Promise.Resolved();
        }

        private IPromise SetGameAudioData(TextAsset gameAudioData)
        {
            // The text asset is JSON. The parsed object is shared with the inactivity service and
            // bound into Container so that injected consumers can resolve it.
            _gameAudioData = JsonService.Deserialize<GameAudioData>(gameAudioData.text);
            _twirlyWordsInactivityService.SetAudioData(_gameAudioData);
            Container.Bind(_gameAudioData);
            return Promise.Resolved();
        }

        private void StartOnPattern()
        {
            var randomTarget = UnityEngine.Random.Range(0, 2);

            _discoService.StartTargetGroupWithNewIntroPattern(0, randomTarget);
        }
        
        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so the intro target is 0 or 1.
        /// Yielding the returned delay makes the coroutine wait until the intro pattern's time is
        /// up before it switches to a random gameplay pattern.
        /// </summary>
        protected IEnumerator<float> StartOnPatternEnum()
        {
            var randomTarget = UnityEngine.Random.Range(0, 2);

            var delayTimer = _discoService.StartTargetGroupWithNewIntroPattern(0, randomTarget);

            yield return delayTimer;

            this.StartIdlePatternEnum();

            yield break;
        }

        protected void StartIdlePatternEnum()
        {
            var randomTarget = UnityEngine.Random.Range(0, _idlePatternCount);

            _discoService.StartTargetGroupWithNewGameplayPattern(0, randomTarget);
        }
        

        /// <summary>
        /// Music plays on the Music channel at 0.75 volume and is handed to the carousel. The first
        /// round's mode chooses the intro. For identify_word the narrator intro plays, the practice
        /// SFX follows 2.85 s later, the tiles are restyled, and intro events 1 and 3 are used. Any
        /// other mode triggers only event 4. Both paths reach OnIntroComplete.
        /// </summary>
        protected override IPromise StartGame()
        {
            _music = GameAudioService.PlayImmediately(_gameAudioData.MusicKeys.Music);
            GameAudioService.SetVolumeForChannel(GameAudioOutputChannel.Music, 0.75f);
            _carousel.SetMusic(_music);

            GameCoroutineService.Run(StartOnPatternEnum());

            if (GameData.Rounds[0].GameplayMode == TwirlyWordsGameDataPayload.GameMode.identify_word)
            {
                _audioManager.Play(_gameAudioData.NarratorVOBAWKeys.NarrRoundIntro);

                WaitPromiseService.Run(2.85f).Then(() => _audioManager.Play(_gameAudioData.SFXKeys.SfxIntroPractice));

                Material activeTileMaterial;
                _tileSetupInfo.MaterialsMap.TryGetValue(Settings.TileColor, out activeTileMaterial);
                // Both material slots of each tile mesh receive the same material, the one for the
                // configured tile color.
                var materialArray = new[] { activeTileMaterial, activeTileMaterial };
                
                var animators = GameObject.FindObjectsOfType<Animator>();

                foreach (var animator in animators)
                {
                    if (animator.name == "Tile_Rig")
                    {
                        // The animated texture is created on the Tile_Rig's parent object rather
                        // than on the rig itself.
                        _animatedTextureFactory.Create(animator.transform.parent.gameObject, _tileSetupInfo.SetupData.AnimatedTextureSetupData).Run();
                    }
                }
                

                var meshRenderers = GameObject.FindObjectsOfType<MeshRenderer>();

                foreach (var meshRenderer in meshRenderers)
                {
                    if (meshRenderer.name == "Tile_Mesh")
                    {
                        meshRenderer.materials = materialArray;
                    }
                }
                
                _carousel.IntroShot1Rotation();
                // SlowDownCarousel unsubscribes itself, so event 1 slows the carousel only once.
                _eventReference.IntroEvent[1].OnComplete += SlowDownCarousel;

                _eventReference.IntroEvent[3].OnComplete += OnIntroComplete;
                _eventReference.IntroEvent[3].TriggerCustomEvent();
            }
            else 
            {
                _eventReference.IntroEvent[4].OnComplete += OnIntroComplete;
                _eventReference.IntroEvent[4].TriggerCustomEvent();                
            }
            return Promise.Resolved();
        }

        private void SlowDownCarousel()
        {
            _eventReference.IntroEvent[1].OnComplete -= SlowDownCarousel;
            _carousel.IntroShot3Rotation();
        }

        private void OnIntroComplete()
        {
            // It unsubscribes from both events because only one of them was subscribed, depending
            // on the first round's mode. This keeps a later completion from starting the round
            // loop a second time.
            _eventReference.IntroEvent[3].OnComplete -= OnIntroComplete;
            _eventReference.IntroEvent[4].OnComplete -= OnIntroComplete;
            

            TryNextRound();
        }

        /// <summary>
        /// Each played round chains back into this method. With 3 rounds, the index goes -1→0, 0→1
        /// and 1→2, and on the next call 2 &gt;= 2 ends the game through PlayOutro and ExitGame.
        /// </summary>
        private IPromise TryNextRound()
        {
            if (_roundIndex >= TwirlyWordsGameData.Rounds.Length - 1)
            {
                return PlayOutro().Chain(ExitGame);
            }
            
            _roundIndex++;

            return PlayRound().Chain(TryNextRound);
        }

        private IPromise PlayRound()
        {
            _carousel.Init(TwirlyWordsGameData.Rounds[_roundIndex].GameplayMode);
            var roundData = TwirlyWordsGameData.Rounds[_roundIndex];
            // With 3 rounds, only index 2 gives 2 + 1 == 3.
            bool isFinalRound = _roundIndex + 1 == TwirlyWordsGameData.Rounds.Length;
            
            // The photo content loads are started here but are not awaited before the round
            // begins.
            SetupPhotoController(roundData);

            // Any mode other than identify_word gets a build round.
            if (TwirlyWordsGameData.Rounds[_roundIndex].GameplayMode == TwirlyWordsGameDataPayload.GameMode.identify_word)
            {
                _currentRound = new TwirlyWordsIdentifyAWordRound();
            }
            else
            {
                _currentRound = new TwirlyWordsBuildAWordRound();
            }
            
            GameCoroutineService.Run(StartOnPatternEnum());
            
            // If injection throws, a warning is logged, the exception is swallowed, and Setup
            // below still runs.
            try
            {
                if(_injector != null)
                {
                    _injector.Inject(_currentRound);

                }
            }
            catch(Exception e)
            {
                Debug.LogWarning("Prevent CID Tool from crashing!");
            }
            // The round number passed in is 1-based. TryNextRound starts the next round only after
            // this promise resolves, which happens after the summary and score are saved.
            return _currentRound.Setup(roundData, _gameAudioData, _roundIndex + 1, isFinalRound,
                    _carousel, _tileSetupInfo, Settings.TileColor, _camera, _gameAnalyticsBuilder)
                .Then(() =>
                {
                    SaveRoundSummary(_currentRound);
                });
        }

        private void SetupPhotoController(TwirlyWordsRoundDataPayload roundData)
        {
            _photoController.Setup();
            // The bundle is named after the first word entry, so a word "cat" gives
            // "Photo_Word_cat".
            var wordPhotoBundleName = "Photo_Word_" + roundData.Words.ElementAt(0).Value.Word;
            var wordPhotoBundlePayload = new RuntimeContentItemPayload(wordPhotoBundleName, wordPhotoBundleName, "TwirlyWords-WordAssets", "AssetBundle");
            ContentLoadingService.LoadContentItem<SpriteDataObject>(wordPhotoBundlePayload).Then(_photoController.SetTextData);

            var peformancePhotoBundleName = Settings.Mascot + "_Photos";
            var peformancePhotoBundlePayload = new RuntimeContentItemPayload(peformancePhotoBundleName, peformancePhotoBundleName, $"TwirlyWords-{Settings.Mascot}Assets", "AssetBundle");
            ContentLoadingService.LoadContentItem<TextureDataObject>(peformancePhotoBundlePayload).Then(_photoController.SetPhotoData);
        }

        private void SaveRoundSummary(ITwirlyWordsRound round)
        {
            _summary.Add(round.GetSummary());
            // Score is a running total across all rounds.
            Score += round.GetScore();
        }

        private IPromise PlayOutro()
        {
            return Promise.Resolved();
        }

        /// <summary>
        /// Restores the collision settings that SetupGame changed, then ends the activity with
        /// GameEndType.Defeat.
        /// </summary>
        private IPromise ExitGame()
        {
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("GeneralUserLayer1"), LayerMask.NameToLayer("GeneralUserLayer1"), false);
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Default"), true);

            return OnActivityEnd(GameEndType.Defeat);
        }

        protected override void EndGameSession(GameEndedEventArgs quitArgs)
        {
            // The summaries are wrapped in an adaptive scoring payload, logged as indented JSON,
            // and passed to EndGame with the accumulated Score.
            var data = new AdaptiveScoringDataPayload<TwirlyWordsRoundSummary>(_summary);
            Debug.Log($"EndActivity: {JsonConvert.SerializeObject(data, Formatting.Indented)}");
            GameSessionService.EndGame(quitArgs, data, Score, false);
        }

        public override void OnPause()
        {
            // The list is rebuilt on every pause, so the animators present at that moment are
            // collected before base.OnPause runs.
            AnimatorsToPause = GetComponentsInChildren<Animator>().ToList();
            _walkService.IsPaused = true;
            _discoService.IsPaused = true;
            base.OnPause();
        }

        public override void OnResume()
        {
            _walkService.IsPaused = false;
            _discoService.IsPaused = false;
            base.OnResume();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The null check covers a dispose that happens before any round has been created.
            _currentRound?.Dispose();
        }

        public void UsedOnlyForAOTCodeGeneration()
        {
            // This code is needed to force AOT code generation!
            _gameActivityService.End(new AdaptiveScoringDataPayload<TwirlyWordsRoundSummary>(_summary));
            _gameActivityService.Cancel(new AdaptiveScoringDataPayload<TwirlyWordsRoundSummary>(_summary));
        }
    }
}
