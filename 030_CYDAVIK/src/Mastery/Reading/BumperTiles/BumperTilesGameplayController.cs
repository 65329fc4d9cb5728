/*
 * Runs a bumper-car letter game from asset loading to session end. SetupGame loads audio, shadow
 * and placement data in parallel, then the tile setup and car prefabs, then the materials, and
 * builds the cars before pre-rendering them. StartGame then chains intro, rounds, outro and exit.
 * Each round takes the first N cars, where N is that round's letter count, and places them using
 * placement data keyed by that count. Per-round summaries and the running Score are handed to the
 * session service when the game ends, and pause and resume are forwarded to the current round, the
 * crane, the walker service and the playing particle systems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    class BumperTilesGameplayController : GameplayController<BumperTilesGameplayControllerSettings, BumperTilesGameDataPayload>
    {
        [Inject] private ITileFactory _tileFactory;

        [Inject] private IBumperTilesAudioManager _audioManager;

        [Inject] private BumperTilesAudio _audioKeys;

        [Inject] private IGameActivityService _gameActivityService;

        [Inject] private IPreRenderer _prerenderer;

        [Inject] private IWalkerUpdateService _walkService;

        [Inject] private IWaitPromiseService _waitPromiseService;

        [Inject] private IShadowFactory _shadowFactory;

        /// <summary>
        /// Cars in creation order; a round with N letters uses cars 0 to N-1, so this list must be
        /// at least as long as the biggest round.
        /// </summary>
        private List<BumperTilesCar> _cars = new List<BumperTilesCar>();

        /// <summary>
        /// One entry per round that has started, appended in PlayRound, so the entry at _roundIndex
        /// is the round being played.
        /// </summary>
        private List<IBumperTilesRound> _rounds = new List<IBumperTilesRound>();

        private int _roundIndex;

        /// <summary>
        /// Placement positions keyed by how many cars take part in a round, read from the content
        /// set's PlacementData JSON.
        /// </summary>
        private Dictionary<int, List<Vector3>> _carPlacements;

        private Color _environmentColor;

        private List<BumperTilesRoundSummary> _summary = new List<BumperTilesRoundSummary>();

        private CharacterSetupInfo _tileSetupInfo;

        private List<ParticleSystem> _pausedParticleSystems = new List<ParticleSystem>();

        private BumperTilesArena _arena;

        private List<Material> _vehicle1Mats = new List<Material>();

        private List<Material> _vehicle2Mats = new List<Material>();

        private GameObject _vehiclePrefab1;

        private GameObject _vehiclePrefab2;

        /// <summary>
        /// Carries the colour-shuffle choice from RoundTransition into the delayed callback in
        /// PlayRoundSequence.
        /// </summary>
        private bool _shuffle;

        protected override IPromise SetupGame()
        {
            _arena = GetComponentInChildren<BumperTilesArena>();

            GameData.Init();
            Container.Bind(GameData);
            SetAmbientLighting("594f44", UnityEngine.Rendering.AmbientMode.Flat);
            Score = 0;

            // CreateCars reads RoundData[0], so an empty round list fails setup here before any
            // asset is loaded.
            if (GameData.RoundData.Length == 0)
            {
                return Promise.Failed(new Exception("No round data. Make sure the hub recommends Bumper Tiles in order to populate the Leitner boxes."));
            }
            // Pre-rendering runs only after loading has finished, because it walks _cars, which
            // CreateCars fills at the end of LoadAssets.
            return PromiseUtilities.Sequence(LoadAssets, PreRenderAssets).Then(() =>
            {
                Injector.Inject(_arena.Crane);
                Injector.Inject(_arena.Bitsy);

                _arena.Init(GameData.RoundData.Length);
            });
        }

        private IPromise LoadAssets()
        {
            var audioDataPayload = new RuntimeContentItemPayload("BumperTiles_AudioData", "BumperTiles_AudioData", "BumperTiles-CoreAssets", "AssetBundle");                                                                                        
            var shadowDataPayload = new RuntimeContentItemPayload("ShadowSetupInfo", "ShadowSetupInfo", "BumperTiles-CoreAssets", "AssetBundle");
   
            List<IPromise> setupPromises = new List<IPromise>();
            setupPromises.Add(ContentLoadingService.LoadContentItem<TextAsset>(audioDataPayload).Then(LoadAudioData));
            setupPromises.Add(ContentLoadingService.LoadContentItem<ShadowSetupInfo>(shadowDataPayload).Then(SetupShadowFactory));
            setupPromises.Add(ContentLoadingService.LoadContentItem<TextAsset>(ContentSet, "PlacementData").Then(LoadPlacementData));

                // The three data loads run in parallel. Cars and materials follow in order,
                // because CreateCars needs the tile setup, both prefabs and all eight materials.
                return PromiseUtilities.All(setupPromises)
                .Chain(LoadCars)
                .Chain(LoadMaterials);
        }

        private IPromise LoadCars()
        {
            var tileSetupInfoPayload = new RuntimeContentItemPayload("BumperTiles_TilesSetupInfo", "BumperTiles_TilesSetupInfo", "BumperTiles-CoreAssets", "AssetBundle");

            List<IPromise> setupPromises = new List<IPromise>();
            setupPromises.Add(ContentLoadingService.LoadContentItem<CharacterSetupInfo>(tileSetupInfoPayload).Then(CreateBumperTiles));
            setupPromises.Add(ContentLoadingService.LoadContentItem<GameObject>(ContentSet, "BumperCar_Prefab_1").Then(SetVehiclePrefab1));
            setupPromises.Add(ContentLoadingService.LoadContentItem<GameObject>(ContentSet, "BumperCar_Prefab_2").Then(SetVehiclePrefab2));

            return PromiseUtilities.All(setupPromises);
        }

        private IPromise LoadMaterials()
        {
            List<IPromise> setupPromises = new List<IPromise>();
            // Each material is appended when its load completes, so its position in the list
            // follows completion order rather than the order of these calls.
            setupPromises.Add(ContentLoadingService.LoadContentItem<Material>(ContentSet, "Vehicle1_Mat_1").Then(SetVehicleMaterial1));
            setupPromises.Add(ContentLoadingService.LoadContentItem<Material>(ContentSet, "Vehicle1_Mat_2").Then(SetVehicleMaterial1));
            setupPromises.Add(ContentLoadingService.LoadContentItem<Material>(ContentSet, "Vehicle1_Mat_3").Then(SetVehicleMaterial1));
            setupPromises.Add(ContentLoadingService.LoadContentItem<Material>(ContentSet, "Vehicle1_Mat_4").Then(SetVehicleMaterial1));

            setupPromises.Add(ContentLoadingService.LoadContentItem<Material>(ContentSet, "Vehicle2_Mat_1").Then(SetVehicleMaterial2));
            setupPromises.Add(ContentLoadingService.LoadContentItem<Material>(ContentSet, "Vehicle2_Mat_2").Then(SetVehicleMaterial2));
            setupPromises.Add(ContentLoadingService.LoadContentItem<Material>(ContentSet, "Vehicle2_Mat_3").Then(SetVehicleMaterial2));
            setupPromises.Add(ContentLoadingService.LoadContentItem<Material>(ContentSet, "Vehicle2_Mat_4").Then(SetVehicleMaterial2));

            return PromiseUtilities.All(setupPromises).Chain(CreateCars);
        }

        IPromise SetVehicleMaterial1(Material newMat)
        {
            _vehicle1Mats.Add(newMat);
            return Promise.Resolved();
        }

        IPromise SetVehicleMaterial2(Material newMat)
        {
            _vehicle2Mats.Add(newMat);
            return Promise.Resolved();
        }

        IPromise SetVehiclePrefab1(GameObject vehicle)
        {
            _vehiclePrefab1 = vehicle;
            return Promise.Resolved();
        }
        IPromise SetVehiclePrefab2(GameObject vehicle)
        {
            _vehiclePrefab2 = vehicle;
            return Promise.Resolved();
        }

        private IPromise PreRenderAssets()
        {
            List<IPromise> prerenderPromises = new List<IPromise>();

            foreach (BumperTilesCar car in _cars)
            {
                prerenderPromises.Add(_prerenderer.PreRender(car));
            }
            prerenderPromises.Add(_prerenderer.PreRender(Entity.Scene.GameObject));

            return PromiseUtilities.All(prerenderPromises);
        }

        private IPromise LoadAudioData(TextAsset textAsset)
        {
            // Fills the injected key object from JSON. The motor and music loops are then started
            // and paused at once so StartGame only has to unpause them.
            JsonConvert.PopulateObject(textAsset.text, _audioKeys);
            GameAudioService.Play(_audioKeys.CarMotors);
            GameAudioService.Pause(_audioKeys.CarMotors, true);
            GameAudioService.Play(_audioKeys.Music);
            GameAudioService.Pause(_audioKeys.Music, true);
            GameAudioService.SetVolumeForChannel(CYDAVIK.GameSdk.V1.Interfaces.GameAudioOutputChannel.Music, 0.75f);
            return Promise.Resolved();
        }

        private IPromise LoadPlacementData(TextAsset textAsset)
        {
            _carPlacements = JsonConvert.DeserializeObject<Dictionary<int, List<Vector3>>>(textAsset.text);

            return Promise.Resolved();
        }

        private IPromise SetupShadowFactory(ShadowSetupInfo shadowSetupInfo)
        {
            _shadowFactory.Setup(Entity.Scene.GameObject.transform, shadowSetupInfo);
            return Promise.Resolved();
        }

        private IPromise CreateBumperTiles(CharacterSetupInfo tileSetupInfo)
        {
            Injector.Inject(tileSetupInfo);
            _tileSetupInfo = tileSetupInfo;
            _tileSetupInfo.Init();
            _tileFactory.Setup(_tileSetupInfo);

            return Promise.Resolved();
        }

        private IPromise CreateCars()
        {
            // Only the first round's letter list is shuffled, and the cars are built in that
            // order, so car i carries letter i of round 0; cars past round 0's letters take
            // letter i of the largest round.
            CollectionUtilities.Shuffle(GameData.RoundData[0].AllLetters);
            var firstLetters = GameData.RoundData[0].AllLetters;
            BumperTilesRoundDataPayload largest = GameData.RoundData[0];
            int max = 0;
            foreach (BumperTilesRoundDataPayload data in GameData.RoundData)
            {
                if (max < data.AllLetters.Count)
                {
                    max = data.AllLetters.Count;
                    largest = data;
                }
            }
            bool toggle = true;
            int blue = 0;
            int red = 0;
            // Cars alternate between the two prefabs, starting with prefab 1, and each colour list
            // is stepped separately. For max = 5, cars 0, 2 and 4 take vehicle1 materials 0, 1 and
            // 2, and cars 1 and 3 take vehicle2 materials 0 and 1. Each list holds the four
            // materials loaded above, so this covers up to eight cars.
            for (int i = 0; i < max; i++)
            {
                if (toggle)
                {
                    toggle = !toggle;
                    BumperTilesCar newBumpCar = (Object.Instantiate(_vehiclePrefab1)).GetComponent<BumperTilesCar>();
                    newBumpCar.transform.SetParent(_arena.transform);
                    BumperTilesTile newTile = _tileFactory.Create<BumperTilesTile>(Vector3.zero, Tile.Size.Small, null);
                    Injector.Inject(newBumpCar);
                    // If round 0 has 3 letters and the largest round has 5, cars 0–2 get round 0's
                    // shuffled letters and cars 3 and 4 get letters 3 and 4 of the largest round.
                    // When several rounds share the largest count, the first of them is used.
                    newBumpCar.Init(newTile, i < firstLetters.Count ? firstLetters[i] : largest.AllLetters[i]);
                    newBumpCar.SetMats(_vehicle1Mats[blue]);
                    blue++;
                    _cars.Add(newBumpCar);
                }
                else
                {
                    toggle = !toggle;
                    BumperTilesCar newBumpCar = (Object.Instantiate(_vehiclePrefab2)).GetComponent<BumperTilesCar>();
                    newBumpCar.transform.SetParent(_arena.transform);
                    BumperTilesTile newTile = _tileFactory.Create<BumperTilesTile>(Vector3.zero, Tile.Size.Small, null);
                    Injector.Inject(newBumpCar);
                    newBumpCar.Init(newTile, i < firstLetters.Count ? firstLetters[i] : largest.AllLetters[i]);
                    newBumpCar.SetMats(_vehicle2Mats[red]);
                    red++;
                    _cars.Add(newBumpCar);
                }                
            }
            ShuffleTileColors();

            return Promise.Resolved();
        }

        private void ShuffleTileColors()
        {
            // After shuffling, material entry i goes to car i, so every car gets a different
            // entry, and the map needs at least as many entries as there are cars.
            CollectionUtilities.Shuffle(_tileSetupInfo.MaterialsMap.Entries);
            for (int i = 0; i < _cars.Count; i++)
            {
                _cars[i].Tile.SetMaterial(_tileSetupInfo.MaterialsMap.Entries[i].Value);
            }
        }

        protected override IPromise StartGame()
        {
            GameAudioService.Pause(_audioKeys.Music, false);
            GameAudioService.Pause(_audioKeys.CarMotors, false);

            List<Func<IPromise>> funcs = new List<Func<IPromise>>();
            funcs.Add(PlayIntro);
            funcs.Add(PlayNextRound);
            funcs.Add(PlayOutro);
            funcs.Add(ExitGame);
            // The sequence is not returned: StartGame resolves at once while intro, rounds, outro
            // and exit carry on through their own promises.
            PromiseUtilities.Sequence(funcs);

            return Promise.Resolved();
        }

        private IPromise PlayIntro()
        {
            _audioManager.PlayWithDelays(_audioKeys.SFX_Intro, "", 0.5f, 0.25f);
            _audioManager.Play(_audioKeys.TimeToLearnSomeNewLetters);

            List<IPromise> introPromises = new List<IPromise>();

            introPromises.Add(SetVehiclesForIntro());
            // The flag wipe starts at 5.22 s and its callback fires 0.45 s later, without
            // shuffling colours. ResetFromIntro runs only when the wipe, the 5.47 s wait and the
            // vehicle setup have all resolved.
            introPromises.Add(_waitPromiseService.Run(5.22f).Then(() => RoundTransition(false)));

            introPromises.Add(_waitPromiseService.Run(5.47f));

            return PromiseUtilities.All(introPromises).Then(ResetFromIntro);
        }

        private IPromise ResetFromIntro()
        {
            _arena.IntroMesh.SetActive(false);
            _arena.PlaysetMesh.SetActive(true);
            return Promise.Resolved();
        }

        private IPromise SetVehiclesForIntro()
        {
            // Each tile goes to the intro anchor and each car is attached to the tile rig's root
            // control, so car and tile animate together. The tile's Blend float is set to the
            // car's index.
            for (int i = 0; i < _cars.Count; i++)
            {
                Transform trans = _cars[i].Tile.transform;
                trans.SetParent(_arena.IntroPos);
                trans.localPosition = Vector3.zero;
                trans.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                trans.localScale = Vector3.one;

                _cars[i].transform.SetParent(TransformUtilities.GetChild(trans, "Tile_Rig/grp_master/ctrl_master/grp_root/ctrl_root", true));
                _cars[i].transform.localPosition = Vector3.zero;
                _cars[i].transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                _cars[i].transform.localScale = Vector3.one;

                _cars[i].Tile.SetAnimatorTrigger("Intro");
                _cars[i].Tile.SetAnimatorFloat("Blend", i);
                _cars[i].SetAnimTrigger("Intro");

            }
            _arena.IntroMesh.SetActive(true);
            _arena.PlaysetMesh.SetActive(false);
            _arena.GameCamera.gameObject.GetComponent<Animator>().SetTrigger("Intro");

            return Promise.Resolved();
        }

        IPromise PlayNextRound()
        {
            // Each round is followed by FinishRound, which either transitions and calls this again
            // or resolves, letting the sequence move on to the outro.
            return PlayRound().Chain(FinishRound);
        }

        IPromise FinishRound()
        {
            // Score adds up round scores. The index only advances when another round exists, so
            // after the final round it stays on the last round for the outro.
            Score += _rounds[_roundIndex].Score;
            if (_roundIndex < GameData.RoundData.Length - 1)
            {
                _roundIndex++;
                return RoundTransition().Chain(PlayNextRound);
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Intro and outro pass false so tile colours stay as they are; between rounds the default
        /// reshuffles them during the wipe.
        /// </summary>
        private IPromise RoundTransition(bool shuffleColors = true)
        {
            _shuffle = shuffleColors;
            return PlayRoundSequence();
        }

        private IPromise PlayRoundSequence()
        {
            _audioManager.Play(_audioKeys.SFX_FlagWipe);
            _arena.FlagWipeLeft.SetTrigger("WipeFromLeft");
            _arena.FlagWipeRight.SetTrigger("WipeFromRight");
            // After 0.45 s the wipe covers the arena, and the swap happens then. During the intro
            // _rounds is empty, so only the shuffle check runs. Between rounds _roundIndex has
            // already advanced: with 3 rounds, Bitsy resets before round 1 but not before round 2,
            // and no reset happens in the outro. The newest round always stops updating.
            return _waitPromiseService.Run(0.45f).Then(() =>
            {
                if (_rounds.Count > 0)
                {
                    if (_roundIndex < (GameData.RoundData.Length - 1))
                    {
                        _arena.Bitsy.TriggerReset();
                    }
                    _rounds[_rounds.Count - 1].StopUpdating();
                }

                if (_shuffle)
                {
                    ShuffleTileColors();
                }
            });
            
        }

        private IPromise PlayRound()
        {
            _arena.GameCamera.gameObject.GetComponent<Animator>().SetTrigger("Reset");
            IBumperTilesRound round = new BumperTilesRound();
            Injector.Inject(round);
            
            for (int i = 0; i < _cars.Count; i++)
            {
                // Cars still attached to the intro rig are moved back to the arena once.
                // IsGameplayReady keeps later rounds from resetting them again.
                if (!_cars[i].IsGameplayReady)
                {
                    _cars[i].transform.SetParent(_arena.transform);
                    _cars[i].transform.localPosition = Vector3.zero;
                    _cars[i].transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                    _cars[i].transform.localScale = Vector3.one;
                    _cars[i].ResetTilePos();
                    _cars[i].IsGameplayReady = true;
                }
            }
            
            // With 4 letters this round gets cars 0–3 and the placement list stored under key 4.
            var range = _cars.GetRange(0, GameData.RoundData[_roundIndex].AllLetters.Count);
            if (!_carPlacements.ContainsKey(range.Count))
            {
                // The log only records the missing count; the lookup below still throws
                // KeyNotFoundException for that key.
                Debug.LogError("No placement data for car count: " + range.Count.ToString());
            }
            round.Setup(GameData.RoundData[_roundIndex], range, _carPlacements[range.Count], _arena);

            _rounds.Add(round);

            // A round's summary is recorded only when its Play promise resolves.
            return round.Play().Then(() => {
                _summary.Add(round.GetSummary());
            });
        }

        private IPromise PlayOutro()
        {
            _audioManager.PlayWithDelays(_audioKeys.SFX_Outro, "", 0.65f, 0.25f);

            List<IPromise> outroPromises = new List<IPromise>();

            // The final wipe runs without a colour shuffle, and the outro staging is built only
            // after the wipe callback, while the screen is covered.
            outroPromises.Add(RoundTransition(false).Then(_arena.Crane.Dispose).Then(SetVehiclesForOutro));

            outroPromises.Add(_waitPromiseService.Run(0.5f).Then(TriggerOutroVO));

            outroPromises.Add(_waitPromiseService.Run(7.0f));

            // Resolves after the 7 s wait and the other two branches, then reuses ResetFromIntro
            // to hide the intro mesh and show the playset.
            return PromiseUtilities.All(outroPromises).Then(ResetFromIntro);
        }

        private IPromise TriggerOutroVO()
        {
            _audioManager.Play(_audioKeys.GreatJobYouLearnedSomeNewLetters);
            return Promise.Resolved();
        }

        private IPromise SetVehiclesForOutro()
        {
            //Move arena pieces to position
            _arena.OutroMesh.SetActive(true);

            // Crane, Bitsy and camera are re-parented to fixed outro anchors. The camera's
            // animator is turned off first so it cannot override the new local pose.
            _arena.Crane.transform.SetParent(_arena.OutroPos);
            _arena.Crane.transform.localPosition = Vector3.zero;
            _arena.Crane.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            _arena.Crane.transform.localScale = Vector3.one;
            _arena.Crane.Dispose();

            _arena.Bitsy.transform.SetParent(_arena.OutroPos);
            _arena.Bitsy.transform.localPosition = Vector3.zero;
            _arena.Bitsy.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            _arena.Bitsy.transform.localScale = Vector3.one;

            _arena.GameCamera.GetComponent<Animator>().enabled = false;
            _arena.GameCamera.transform.SetParent(_arena.CameraOutro.transform);
            _arena.GameCamera.transform.localPosition = new Vector3(0.0f, 0.0f, 0.25f);
            _arena.GameCamera.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
            _arena.GameCamera.transform.localScale = Vector3.one;

            //Turn on the correct number vehicle and animate stuff
            int count = 0;
            for (int i = 0; i < _cars.Count; i++)
            {
                _cars[i].IsDriving = false;
                _cars[i].SetAnimatorFloat("WheelSpeed", 0.0f);
                // Up to three cars whose tile letter matches the final round's target stay in the
                // outro. Their order 0, 1, 2 drives the Blend and TurnLeftAmount floats. Every
                // other car, its tile and its shadow are hidden.
                if (count < 3 && _cars[i].Tile.Letter == GameData.RoundData[_roundIndex].Target)
                {
                    //Setup this car
                    _cars[i].Tile.transform.SetParent(_arena.OutroPos);
                    _cars[i].Tile.transform.localPosition = Vector3.zero;
                    _cars[i].Tile.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                    _cars[i].Tile.transform.localScale = Vector3.one;

                    _cars[i].transform.SetParent(_arena.OutroPos);
                    _cars[i].transform.localPosition = Vector3.zero;
                    _cars[i].transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                    _cars[i].transform.localScale = Vector3.one;

                    _cars[i].Tile.SetAnimatorFloat("Blend", count);
                    _cars[i].SetAnimatorFloat("TurnLeftAmount", count);
                    _cars[i].Tile.SetAnimatorTrigger("Outro");
                    _cars[i].SetAnimTrigger("Outro");

                    count++;
                } else
                {
                    _cars[i].Active = false;
                    _cars[i].Tile.Shadow.IsEnabled = false;
                    _cars[i].gameObject.SetActive(false);
                    _cars[i].Tile.gameObject.SetActive(false);
                }

            }

            _arena.Crane.SetAnimationTrigger("Outro");
            _arena.Bitsy.TriggerOutro();
            _arena.CameraOutro.SetTrigger("Outro");


            return Promise.Resolved();
        }

        private IPromise ExitGame()
        {
            return OnActivityEnd(GameEndType.GameClosedSuccess);
        }

        protected override void EndGameSession(GameEndedEventArgs quitArgs)
        {
            // Sends the per-round summaries collected in PlayRound together with the total Score.
            var data = new AdaptiveScoringDataPayload<BumperTilesRoundSummary>(_summary);
            GameSessionService.EndGame(quitArgs, data, Score);
        }

        public override void OnPause()
        {
            // The animator list is gathered before the base pause is called, so animators under
            // this object that were created since the last pause are included.
            AnimatorsToPause = GetComponentsInChildren<Animator>().ToList();
            _walkService.IsPaused = true;
            // Guards against pausing before the first round has been added.
            if (_roundIndex < _rounds.Count)
            {
                _rounds[_roundIndex].SetPause(true);
            }
            _arena.Crane.SetPause(true);

            base.OnPause();

            // Only active, playing systems are paused and remembered, so OnResume restarts just
            // those and not ones that were already stopped.
            foreach (var ps in GetComponentsInChildren<ParticleSystem>())
            {
                if (ps.gameObject.activeSelf && ps.isPlaying)
                {
                    ps.Pause();
                    _pausedParticleSystems.Add(ps);
                }
            }
        }

        /// <summary>
        /// Runs in the reverse order of OnPause: base first, then round, crane, walker and
        /// particles. The remembered list is cleared so each resume restarts a system only once.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (_roundIndex < _rounds.Count)
            {
                _rounds[_roundIndex].SetPause(false);
            }
            _arena.Crane.SetPause(false);
            _walkService.IsPaused = false;
            foreach (var ps in _pausedParticleSystems)
            {
                ps.Play();
            }

            _pausedParticleSystems.Clear();
        }

        /// <summary>
        /// Calls Cancel and End on the activity service with the summary payload; nothing in this
        /// class calls this method.
        /// </summary>
        public void UsedOnlyForAOTCodeGeneration()
        {
            //AOT for game activity service
            _gameActivityService.Cancel(new AdaptiveScoringDataPayload<BumperTilesRoundSummary>(_summary));
            _gameActivityService.End(new AdaptiveScoringDataPayload<BumperTilesRoundSummary>(_summary));
        }

        public override void Dispose()
        {
            base.Dispose();

            _prerenderer.Dispose();
            _arena.Dispose();
            // The loop casts each entry to BumperTilesRound. This holds because PlayRound adds
            // only BumperTilesRound instances.
            foreach (BumperTilesRound item in _rounds)
            {
                item.Dispose();
            }
        }
    }
}
