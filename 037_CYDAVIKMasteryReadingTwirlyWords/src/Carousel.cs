using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Promises.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    /// <summary>
    /// This class is the base contoller for the Twirly-Words carousel. Its jobs are: Speed up the carousel, target an empty mascot for incoming tiles,
    /// and position the carousel for ease of use by the player.
    /// </summary>
    internal class Carousel : MonoBehaviour
    {
        #region SERIALIZEFIELDS
        [Inject] private IInjector _injector;
        [Inject] private IGameCoroutineService _coroutineService;
        [Inject] private IHelpingHandService _helpingHand;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private ITwirlyWordsInactivityService _inactivityService;
        [Inject] private IGameAudioService _audioManager;
        [Inject] private GameAudioData _gameAudioData;
        [Inject] private ILearningAnalyticsService _learningAnalyticsService;

        /// <summary>
        /// Reference to the real carousel object in the heirarchy.
        /// </summary>
        [SerializeField] private GameObject _carouselObject;

        /// <summary>
        /// Attachment points for the mascots in the carousel.
        /// </summary>
        [SerializeField] private Transform[] _mascotAttachPoints;

        /// <summary>
        /// Attachment points for the tiles in the carousel.
        /// </summary>
        [SerializeField] private Transform[] _tileAttachPoints;

        /// <summary>
        /// Rotate button for the carousel.
        /// </summary>
        [SerializeField] private RotateButton _rotateButton;

        /// <summary>
        /// Celebration particle for the carousel.
        /// </summary>
        [SerializeField] private ParticleSystem _celebrateParticle;

        /// <summary>
        /// Scoreboard.
        /// </summary>
        [SerializeField] private TwirlyWordsRobotScoreboard _robotScoreboard;

        /// <summary>
        /// List of guidepost lights.
        /// </summary>
        [SerializeField] private List<GameObject> _guidepostLights;

        /// <summary>
        /// Reference to the disco lights for the carousel.
        /// </summary>
        [SerializeField] private List<DiscoTileGroupController> _discoGroupController;
        #endregion

        #region CONSTANTS
        public List<DiscoTileGroupController> DiscoGroupController { get { return _discoGroupController; } }

        /// <summary>
        /// The constant rotation speed amount.
        /// </summary>
        private const float CONSTANTROTATIONSPEED = 75f;

        /// <summary>
        /// The fixed amount of rotation per second.
        /// </summary>
        private const float FIXEDROTATIONSPEED = 20;
        #endregion

        #region LOCALVARIABLES
        /// <summary>
        /// Reference to the rotation coroutine.
        /// </summary>
        private ICoroutineHandle _rotationCoroutine;

        /// <summary>
        /// Holds whether carousel should rotate with gameplay speeds or fixed rotations.
        /// </summary>
        public bool MaintainSpeed { private get; set; }

        /// <summary>
        /// New speeding Carousel things.
        /// </summary>
        private float[] _speedMultipliers;

        /// <summary>
        /// The current multiplier of the rotation.
        /// </summary>
        private float _currentSpeed;

        /// <summary>
        /// The current speed as an integer index.
        /// </summary>
        private int CurrentSpeedThreshold
        {
            get
            {
                return _currentSpeedThreshold;
            }
            set
            {
                // Every assignment through this setter moves the old value into
                // _prevSpeedThreshold. The rotation coroutine reads that pair to decide whether to
                // accelerate or decelerate.
                _prevSpeedThreshold = _currentSpeedThreshold;
                _currentSpeedThreshold = value;
            }
        }

        /// <summary>
        /// Holds the speed threshold from the previous word.
        /// </summary>
        private int _prevSpeedThreshold = 1;

        /// <summary>
        /// Holds how many times the carousel should speed up. Essentially tells us at what interval to speed up.
        /// </summary>
        private int _currentSpeedThreshold = 1;

        /// <summary>
        /// Reference to the top scoreboard.
        /// </summary>
        public TwirlyWordsRobotScoreboard RobotScoreboard { get { return _robotScoreboard; } }

        /// <summary>
        /// Tells us which mascot should be pursued next.
        /// </summary>
        private int _currentMascotIndex;

        /// <summary>
        /// Holds reference to the last entered mascot.
        /// </summary>
        private Mascot _lastEnteredMascot;

        public Mascot LastEnteredMascot { get { return _lastEnteredMascot; } }

        /// <summary>
        /// Holds the type of gameplay for the round.
        /// </summary>
        private TwirlyWordsGameDataPayload.GameMode _gameplayMode;

        /// <summary>
        /// Holds reference to the main environment camera.
        /// </summary>
        private Camera _camera;

        /// <summary>
        /// Array of mascots found on the carousel.
        /// </summary>
        private Mascot[] _mascots;

        /// <summary>
        /// List of the ground tiles.
        /// </summary>
        private List<ITwirlyWordsTile> _tiles;

        /// <summary>
        /// Holds the target word in identify mode.
        /// </summary>
        private string _targetWord;
        #endregion

        #region EVENTS
        /// <summary>
        /// This even is fired when the player activates a correct target in Full-Word mode.
        /// </summary>
        public event Action OnCorrectAnswer;

        /// <summary>
        /// This event is fired when the player activates a wrong target in Full-Word mode.
        /// </summary>
        public event Action OnWrongAnswer;


        public event Action OnCarouselRotated;
        #endregion

        #region SETUP
        /// <summary>
        /// Sets up requisite components for the carousel.
        /// </summary>
        /// <param name="speedMultipliers">Float array of how fast the carousel should rotate.</param>
        /// <param name="camera">Reference to the main camera.</param>
        public void Setup(float[] speedMultipliers, Camera camera)
        {
            _speedMultipliers = speedMultipliers;

            _camera = camera;

            // A BoxCollider on this object is required. Its bounds are captured once here.
            _collider = this.GetComponent<BoxCollider>();
            _clickableBounds = _collider.bounds;

            // Setup the roatate button.
            _injector.Inject(_rotateButton);
            _rotateButton.Init();
            _rotateButton.OnButtonTapped += OnRotateButtonTapped;

            _injector.Inject(_robotScoreboard);

            // set three point offset scale
            _helpingHand.SetScaleOffset(new Vector3(1, 1, 1));
        }

        /// <summary>
        /// Starts the first disco pattern on the carousel.
        /// </summary>
        public void StartCurrentDiscoPattern()
        {
            // Only the first disco group is started.
            _discoGroupController[0].StartWithCurrentPattern();
        }

        /// <summary>
        /// Holds reference to the current music promise.
        /// </summary>
        private Shared.V1.Audio.Models.GameSoundPromise _music;

        public void SetMusic(Shared.V1.Audio.Models.GameSoundPromise music)
        {
            _music = music;
        }

        private const float _minMusicPitch = 1;
        private const float _maxMusicPitch = 1.7f;

        private void CalculateMusicPitch()
        {
            float newPitch = _minMusicPitch;

            // end to start
            float min = _speedMultipliers[1];
            // The array needs at least two entries. If the last entry equals the entry at index 1,
            // range is zero and the division gives a non-finite value before the clamp.
            float range = _speedMultipliers[_speedMultipliers.Length - 1] - min;

            // Pitch maps speed linearly between the multiplier at index 1 and the last multiplier.
            // For example, with multipliers {0, 10, 30, 50} and speed 30, remapped is (30-10)/40 =
            // 0.5, which gives a pitch of 1.35. Speeds outside that span are clamped to 0 or 1.
            float remapped = Mathf.Clamp((_currentSpeed - min) / range, 0, 1);

            newPitch = _minMusicPitch + ((_maxMusicPitch - _minMusicPitch) * remapped);
            _music.Pitch = newPitch;
        }

        /// <summary>
        /// Sets up the carousel per gameplay type.
        /// </summary>
        /// <param name="gameplayMode">Gameplay mode of the round.</param>
        public void Init(TwirlyWordsGameDataPayload.GameMode gameplayMode)
        {
            _gameplayMode = gameplayMode;

            // Setup has not run if the collider is null, and in that case mode-specific setup is
            // skipped.
            if (_collider == null)
            {
                return;
            }

            // Only enable the collider in identify mode.
            if (_gameplayMode == TwirlyWordsGameDataPayload.GameMode.identify_word)
            {
                _collider.enabled = true;
            }
            else
            {
                _collider.enabled = false;
            }

            // Setup mascots.
            if (_gameplayMode != TwirlyWordsGameDataPayload.GameMode.photos)
            {
                for (int i = 0; i < _mascots.Length; i++)
                {
                    _mascots[i].Init(_gameplayMode, _camera);
                    _mascots[i].MascotTapEvent += OnSubmitButtonTapped;
                }
            }
        }

        /// <summary>
        /// Play the carousel celebration particle.
        /// </summary>
        public void TriggerCelebrationParticle()
        {
            _celebrateParticle.Play();
        }

        /// <summary>
        /// Creates a mascot at each attach point around the carousel.
        /// </summary>
        /// <param name="mascotPrefab">Mascot prefab type.</param>
        public void CreateMascots(GameObject mascotPrefab)
        {
            // One mascot is created per attach point, and _mascots is rebuilt from scratch each
            // time this is called.
            _mascots = new Mascot[_mascotAttachPoints.Length];

            for (int i = 0; i < _mascotAttachPoints.Length; i++)
            {
                GameObject instance = Instantiate(mascotPrefab, _mascotAttachPoints[i]);
                Mascot current = instance.GetComponent<Mascot>();
                _injector.Inject(current);

                _mascots[i] = current;
            }
        }

        /// <summary>
        /// Sets the main carousel object material texture.
        /// </summary>
        /// <param name="carouselTexture">Reference to the texture to set the main carousel to.</param>
        public void SetCarouselMaterialTexture(Texture carouselTexture)
        {
            _carouselObject.GetComponent<MeshRenderer>().material.mainTexture = carouselTexture;
            _rotateButton.SetMaterialTexture(carouselTexture);
        }

        /// <summary>
        /// Enables or disables the mascots on the twirlywords carousel.
        /// </summary>
        /// <param name="truth">True to enable mascots or false to hide them.</param>
        public void SetMascotsVisible(bool truth)
        {
            for (int i = 0; i < _mascotAttachPoints.Length; i++)
            {
                _mascotAttachPoints[i].gameObject.SetActive(truth);
            }
        }

        /// <summary>
        /// Animates the final word tiles of ALL of the mascots around the carousel.
        /// </summary>
        /// <returns></returns>
        public IPromise ShowAllMascotWordTiles(bool immediate = false)
        {
            List<Func<IPromise>> allTileAnimations;

            // populate all promises that need to occur
            allTileAnimations = new List<Func<IPromise>>();

            for (int i = 0; i < _mascots.Length; i++)
            {
                Mascot currentMascot = _mascots[i];
                // currentMascot is copied per iteration so each closure captures its own mascot,
                // not the loop variable.
                allTileAnimations.Add(() =>
                {
                    if (immediate == true)
                    {
                        currentMascot.ShowFinalWordTile(false);
                        return Promise.Resolved();
                    }
                    else
                    {
                        return currentMascot.ShowFinalWordTile(false);
                    }
                });

                // Tiles are separated by a 3.33-second wait only when not immediate. The wait also
                // follows the last tile.
                if (immediate == false)
                {
                    allTileAnimations.Add(() =>
                    {
                        return _waitPromiseService.Run(3.3333333f);      // delay time in between popping out each tile
                    });
                }
            }

            // The functions run one after another, each starting once the previous promise
            // resolves.
            return allTileAnimations.Sequence();
        }

        /// <summary>
        /// Sets the state of the rotate button.
        /// <param name="toEnable">True to enable, false to disable.</param>
        /// </summary>
        public void EnableRotateButton(bool toEnable)
        {
            _rotateButton.Enable(toEnable);
        }

        /// <summary>
        /// Shows or hides the rotate button.
        /// </summary>
        /// <param name="toShow">Bool indicating whether the button should show or hide.</param>
        /// <returns></returns>
        public IPromise ShowRotateButton(bool toShow)
        {
            return toShow ? _rotateButton.Show() : _rotateButton.Hide(true);
        }

        /// <summary>
        /// Points the helping hand at the roatate button.
        /// </summary>
        public void PointAtRotateButton()
        {
            Vector3 pos = _rotateButton.transform.position;
            // The hand is raised slightly so it sits above the button rather than at its pivot.
            pos.y += 0.015f;
            _helpingHand.Show(pos, true);
        }

        /// <summary>
        /// Points the helping hand at the submit button.
        /// </summary>
        /// <returns></returns>
        public void PointAtSubmitButton()
        {
            Vector3 pos = _mascots[_currentMascotIndex].transform.position;
            pos.y += 0.1f;
            _helpingHand.Show(pos, true);
        }


        public void TurnLightsOn()
        {
        }

        public void TurnLightsOff()
        {
        }
        /// <summary>
        /// Enables or disables the submit button on the inked mascot in fullword mode.
        /// </summary>
        /// <param name="toEnable">True to enable, false to disable.</param>
        public void EnableSubmitButton(bool toEnable)
        {
            _mascots[_currentMascotIndex].AllowClickMascot(toEnable);

            // In identify mode the carousel's own collider is the inverse of the mascot's submit
            // state, so it turns off while the submit button is on.
            if (_gameplayMode == TwirlyWordsGameDataPayload.GameMode.identify_word)
            {
                _collider.enabled = !toEnable;
            }
        }

        /// <summary>
        /// Force the carousel to think it has entered this mascot.
        /// </summary>
        /// <param name="forcedMascot">Forced mascot.</param>
        public void ForceLastEnteredMascot(Mascot forcedMascot)
        {
            // force turn off last best mascot
            for (int i = 0; i < _mascots.Length; i++)
            {
                _mascots[i].IsWithinTappableBounds = false;
                _mascots[i].CanTap = false;
            }

            // force turn on mascot
            if (forcedMascot != null)
            {
                _lastEnteredMascot = forcedMascot;
                _lastEnteredMascot.IsWithinTappableBounds = true;
                _lastEnteredMascot.CanTap = true;
            }
        }

        /// <summary>
        /// Sets up the mascots based on the round data.
        /// </summary>
        /// <param name="roundData">Reference to the round data containing word information.</param>
        public IPromise SetupMascots(TwirlyWordsRoundDataPayload roundData, List<ITwirlyWordsTile> groundTiles, List<ITwirlyWordsTile> finalWordTiles, List<ITwirlyWordsTile> ghostTiles)
        {
            _tiles = groundTiles;

            List<string> wordSplit = new List<string>();
            List<string> audioSplit = new List<string>();
            LetterData[] letters = new LetterData[] { };

            // Setup the target (end) mascot. This is the target where the catcher knows to end on using its different layout group. Also figure out who the target is in identify mode.
            try
            {
                // If the lookup misses, TryGetValue sets letters to null, so it falls back to an
                // empty array.
                roundData.Phonemes.TryGetValue(finalWordTiles[0].SoundId, out letters);
                if (letters == null)
                {
                    letters = new LetterData[] { };
                }
            }
            catch
            {
                Debug.LogWarning("Null ignore during CID Testing Tool.");
            }

            string wordToSplit = "";
            string textToSplit = "";

            for (int i = 0; i < letters.Length; i++)
            {
                if (string.IsNullOrEmpty(letters[i].Phoneme))
                {
                    wordToSplit = letters[i].Word;
                }
                else
                {
                    // Asterisks are stripped from phonemes. Entries without a phoneme fall back to
                    // the whole word.
                    wordToSplit = letters[i].Phoneme.Replace("*", "");
                }

                wordSplit.Add(wordToSplit);

                textToSplit = letters[i].Text;

                audioSplit.Add(textToSplit);
            }

            if (_gameplayMode == TwirlyWordsGameDataPayload.GameMode.identify_word)
            {
                // set up target
                _targetWord = roundData.Words.ElementAt(0).Key;

                for (int i = 0; i < _mascots.Length; i++)
                {
                    // finalWordTiles must have at least as many entries as there are mascots.
                    if (finalWordTiles[i].SoundId == _targetWord)
                    {
                        // The layout group is taken from the mascot at _currentMascotIndex, not
                        // from mascot i.
                        Mascot.TileLayoutGroup currentLayoutGroup = _mascots[_currentMascotIndex].GetLayoutGroup(wordSplit);
                        _mascots[i].SetupIdentifyWord(finalWordTiles[i], currentLayoutGroup, wordSplit.ToArray(), audioSplit.ToArray(), ghostTiles.ToArray());
                    }
                    else
                    {
                        // pass in null lists of words and audio
                        _mascots[i].SetupIdentifyWord(finalWordTiles[i], Mascot.TileLayoutGroup.Default, null, null, null);
                    }
                }

            }
            else
            {
                // Setup the target. This is the only mascot that will play on and therefore talk and accept tiles.
                Mascot.TileLayoutGroup currentLayoutGroup = _mascots[_currentMascotIndex].GetLayoutGroup(wordSplit);

                if (_mascots != null && _mascots[_currentMascotIndex] != null && _mascots[_currentMascotIndex].gameObject != null)
                {
                    _mascots[_currentMascotIndex].SetupBuildWord(finalWordTiles[0], wordSplit.ToArray(), audioSplit.ToArray(), ghostTiles.ToArray(), currentLayoutGroup);
                }
            }

            // setup ground tiles to look like they've been walking on screen.
            for (int i = 0; i < groundTiles.Count; i++)
            {
                // groundTiles must not outnumber _tileAttachPoints, because each tile is parented
                // to the attach point at the same index.
                groundTiles[i].SetParent(_tileAttachPoints[i], Vector3.zero, true, true);
                groundTiles[i].SetupToWalkOnScreen();
            }

            return Promise.Resolved();
        }

        /// <summary>
        /// Gets the current target mascot.
        /// </summary>
        /// <returns></returns>
        public Mascot GetCurrentMascot()
        {
            return _mascots[_currentMascotIndex];
        }

        /// <summary>
        /// Gets the current mascot than can be intersected with.
        /// </summary>
        /// <returns></returns>
        public Collider GetCurrentMascotCollider()
        {
            return _mascots[_currentMascotIndex].Collider;
        }

        /// <summary>
        /// Gets the current shelves that can be pointed to.
        /// </summary>
        /// <returns></returns>
        public ShelfAnchor[] GetCurrentMascotTargets()
        {
            return _mascots[_currentMascotIndex].Anchors;
        }

        /// <summary>
        /// Enables all targets on the current mascot.
        /// </summary>
        /// <param name="toEnable">Whether we should enable ghost shelves. If false, they are disabled.</param>
        public void EnableCurrentMascotTargets(bool toEnable)
        {
            for (int i = 0; i < _mascots[_currentMascotIndex].Anchors.Length; i++)
            {
                _mascots[_currentMascotIndex].Anchors[i].CanDrop = toEnable;
            }
        }
        #endregion

        #region SPEEDING
        /// <summary>
        /// Sets the current speed of the carousel.
        /// </summary>
        private void SpeedUp()
        {
            // Make sure we don't exceed the limits of the array.
            if (_currentSpeedThreshold + 1 == _speedMultipliers.Length)
            {
                CurrentSpeedThreshold = _speedMultipliers.Length - 1;
            }
            else
            {
                CurrentSpeedThreshold = _currentSpeedThreshold + 1;
            }
        }
        #endregion

        /// <summary>
        /// Listens to when the rotate button is pressed.
        /// </summary>
        private void OnRotateButtonTapped()
        {
            _inactivityService.RestartTimer();
            _helpingHand.Hide();

            if (_gameplayMode == TwirlyWordsGameDataPayload.GameMode.identify_word)
            {
                // Can the rotate button even be tapped?
                if (_lastEnteredMascot.IsWithinTappableBounds && _lastEnteredMascot.CanTap)
                {
                    _learningAnalyticsService.LogTap(_rotateButton.transform.position, true, objectName: "green_button");
                    // Check the answer.
                    string playerWord = _lastEnteredMascot.Word;
                    if (_lastEnteredMascot.Word.Equals(_targetWord))
                    {
                        // CanTap is cleared before rotating, so the same mascot cannot be scored
                        // twice while it is still in bounds.
                        _lastEnteredMascot.CanTap = false;
                        _lastEnteredMascot.PlayMascotSelectAnim();

                        // only speed up/slowdown if not toggled for a certain speed
                        if (MaintainSpeed == false)
                        {
                            SpeedUp();
                        }

                        RotateCarousel(true);

                        // The correct and wrong sounds play only when a handler is subscribed.
                        if (OnCorrectAnswer != null)
                        {
                            _audioManager.Play(_gameAudioData.SFXKeys.SfxButtonPressCorrect);
                            OnCorrectAnswer();
                        }
                    }
                    else
                    {
                        if (OnWrongAnswer != null)
                        {
                            _audioManager.Play(_gameAudioData.SFXKeys.SfxButtonPressWrong);
                            OnWrongAnswer();
                        }

                    }
                }
                else
                {
                    _learningAnalyticsService.LogTap(_rotateButton.transform.position, false, objectName: "green_button");
                }

            }
            else if (_gameplayMode == TwirlyWordsGameDataPayload.GameMode.photos)
            {
                _learningAnalyticsService.LogTap(_rotateButton.transform.position, true, objectName: "green_button");

                ShowRotateButton(false);
                EnableRotateButton(false);
                _audioManager.Play(_gameAudioData.SFXKeys.SfxButtonPressCorrect);
                // OnCarouselRotated is raised only after the 60-degree tween finishes.
                RotateCarousel(true).Then(() =>
                {
                    if (OnCarouselRotated != null)
                    {
                        OnCarouselRotated();
                    }
                });
            }
        }

        /// <summary>
        /// Listens to when the submit button on the current mascot is pressed.
        /// </summary>
        private void OnSubmitButtonTapped()
        {
            _helpingHand.Hide();
            if (_mascots[_currentMascotIndex].CanTap)
            {
                _learningAnalyticsService.LogTap(_mascots[_currentMascotIndex].transform.position, true, objectName: "animal");
                string playerWord = _mascots[_currentMascotIndex].Word;
                // Further taps are blocked until someone calls AllowClickMascot(true) again.
                _mascots[_currentMascotIndex].AllowClickMascot(false);
                if (_mascots[_currentMascotIndex].HasCorrectAnswer())
                {
                    // correct answer
                    if (OnCorrectAnswer != null)
                    {
                        OnCorrectAnswer();
                    }
                }
                else
                {
                    // wrong answer
                    _mascots[_currentMascotIndex].RemoveAllTiles().Then(() =>
                    {
                        if (OnWrongAnswer != null)
                        {
                            OnWrongAnswer();
                        }
                    });
                }
            }
            else
            {
                _learningAnalyticsService.LogTap(_mascots[_currentMascotIndex].transform.position, false, objectName: "animal");
            }

        }

        #region COLLISION
        private Bounds _clickableBounds;
        private BoxCollider _collider;

        /// <summary>
        /// Listens to the last mascot that is focused on.
        /// </summary>
        /// <param name="other">Reference to what we're colliding with.</param>
        public void OnTriggerEnter(Collider other)
        {
            // stop previously targeted mascot
            if (_lastEnteredMascot != null)
            {
                _lastEnteredMascot.IsWithinTappableBounds = false;
                _lastEnteredMascot.CanTap = false;
            }

            // set the new one
            Mascot newMascot = other.GetComponent<Mascot>();
            // Colliders without a Mascot still switch off the previous mascot and leave
            // _lastEnteredMascot pointing at it.
            if (newMascot != null)
            {
                _lastEnteredMascot = newMascot;
                _lastEnteredMascot.IsWithinTappableBounds = true;
                _lastEnteredMascot.CanTap = true;
            }

            // In identify mode every trigger entry counts as a rotation step for listeners.
            if (_gameplayMode == TwirlyWordsGameDataPayload.GameMode.identify_word)
            {
                if (OnCarouselRotated != null)
                {
                    OnCarouselRotated();
                }
            }
        }
        #endregion

        /// <summary>
        /// Activates or deactivates guidepost lights.
        /// </summary>
        /// <param name="turnOn"></param>
        public void ToggleGuidepostLights(bool turnOn)
        {
            foreach (GameObject guidelight in _guidepostLights)
            {
                guidelight.SetActive(turnOn);
            }
        }

        /// <summary>
        /// Flashes all the guidepost lights.
        /// </summary>
        public IPromise FlashGuidePosts()
        {
            List<Func<IPromise>> promiseList = new List<Func<IPromise>>();

            // The pattern is on, off, on, off, with 0.2 seconds before each change, about 0.8
            // seconds in all, and it always ends with the lights off.
            promiseList.Add(() =>
            {
                return _waitPromiseService.Run(0.2f);
            });
            promiseList.Add(() =>
            {
                ToggleGuidepostLights(true);
                _robotScoreboard.ToggleLights(true);
                return Promise.Resolved();
            });
            promiseList.Add(() =>
            {
                return _waitPromiseService.Run(0.2f);
            });
            promiseList.Add(() =>
            {
                ToggleGuidepostLights(false);
                _robotScoreboard.ToggleLights(false);
                return Promise.Resolved();
            });
            promiseList.Add(() =>
            {
                return _waitPromiseService.Run(0.2f);
            });
            promiseList.Add(() =>
            {
                ToggleGuidepostLights(true);
                _robotScoreboard.ToggleLights(true);
                return Promise.Resolved();
            });
            promiseList.Add(() =>
            {
                return _waitPromiseService.Run(0.2f);
            });
            promiseList.Add(() =>
            {
                ToggleGuidepostLights(false);
                _robotScoreboard.ToggleLights(false);
                return Promise.Resolved();
            });

            return promiseList.Sequence();
        }

        /// <summary>
        /// Sets the carousel rotation
        /// </summary>
        public void IntroShot1Rotation()
        {
            // The carousel starts at 180 degrees, spins to 540 over 2 seconds, then to 360 over 1
            // second.
            _carouselObject.transform.localEulerAngles = new Vector3(0, 180f, 0);

            var seq = DOTween.Sequence();
            seq.Append(_carouselObject.transform.DOLocalRotate(new Vector3(0, 540f, 0), 2.0f, mode: RotateMode.FastBeyond360).SetEase(Ease.Linear));
            seq.Append(_carouselObject.transform.DOLocalRotate(new Vector3(0, 360f, 0), 1.0f, mode: RotateMode.FastBeyond360).SetEase(Ease.Linear));
            seq.Play();
        }

        public void IntroShot3Rotation()
        {
            _carouselObject.transform.localEulerAngles = new Vector3(0, 180f, 0);

            _carouselObject.transform.DOLocalRotate(new Vector3(0, 360f, 0), 2.0f, mode: RotateMode.FastBeyond360).SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// Rotates the carousel once off screen.
        /// </summary>
        public IPromise RotateOnce()
        {
            IPromise promise = new Promise();

            // In FastBeyond360 mode the rotation goes to the given value rather than taking the
            // shortest path, so a full turn is possible.
            _carouselObject.transform.DOLocalRotate(new Vector3(0, 360f, 0), 6.6666665f, mode: RotateMode.FastBeyond360).SetEase(Ease.InOutQuad).OnComplete(promise.Resolve);

            return promise;
        }

        /// <summary>
        /// Slows the carousel down.
        /// </summary>
        public void SlowDown()
        {
            // The threshold never drops below 1, which matches the lowest index
            // CalculateMusicPitch treats as the minimum.
            if (_currentSpeedThreshold - 1 == 0)
            {
                CurrentSpeedThreshold = 1;
            }
            else
            {
                CurrentSpeedThreshold = _currentSpeedThreshold - 1;
            }

        }

        /// <summary>
        /// Rotates the carousel: in identify mode a coroutine keeps it spinning at gameplay speed, otherwise it tweens to the next mascot.
        /// </summary>
        /// <param name="toRotate">Whether the carousel should rotate</param>
        /// <param name="immediate">If true, we snap to speed</param>
        /// <returns></returns>
        public IPromise RotateCarousel(bool toRotate, bool immediate = false)
        {
            IPromise promise = new Promise();

            // In identify mode the returned promise is already resolved because the spin runs
            // indefinitely in a coroutine.
            if (_gameplayMode == TwirlyWordsGameDataPayload.GameMode.identify_word)       // Spinning easy mode - remove Ease out and keep constant speed.
            {
                Vector3 rotation = _carouselObject.transform.localEulerAngles;

                // Any previous rotation coroutine is killed first so two loops never rotate the
                // carousel at once.
                if (_rotationCoroutine != null)
                {
                    _coroutineService.KillCoroutine(_rotationCoroutine);
                }

                _rotationCoroutine = _coroutineService.Run(HandleCarouselRotation(immediate));
                //actual constant speed handle method 
                return Promise.Resolved();
            }
            else
            {
                // Each build-mode step turns the carousel by 60 degrees, one sixth of a turn. Once
                // the target passes 360 it is reset to 0.
                float currentXRotation = _carouselObject.transform.localEulerAngles.y + 60;

                if (currentXRotation > 360)
                {
                    currentXRotation = 0;
                }

                float duration = 3;
                // The mascot index advances together with the rotation and wraps to 0 after the
                // last mascot.
                _currentMascotIndex = _currentMascotIndex + 1;

                if (_currentMascotIndex == _mascots.Length)
                {
                    _currentMascotIndex = 0;
                }

                _carouselObject.transform.DOLocalRotate(new Vector3(0, currentXRotation, 0), duration, mode: RotateMode.FastBeyond360).SetEase(Ease.InOutQuad).OnComplete(promise.Resolve);
                return promise;
            }
        }

        public void SetRotationTo(int index)
        {
            // Index n maps to 360 - 60n degrees. For example, index 2 gives 240.
            float currentXRotation = 360 - (60 * index);
            _carouselObject.transform.localEulerAngles = new Vector3(0, currentXRotation, 0);
        }

        public IPromise RotateToPhoto(int index, Ease ease, float time)
        {
            // A nonzero index is mirrored to 6 - index, so index 1 targets 360 - 300 = 60 degrees.
            // Index 0 stays at 360.
            if (index > 0)
            {
                index = 6 - index;
            }

            IPromise promise = new Promise();
            float currentXRotation = 360 - (60 * index);

            _carouselObject.transform.DOLocalRotate(new Vector3(0, currentXRotation, 0), time, mode: RotateMode.FastBeyond360).SetEase(ease).OnComplete(promise.Resolve);
            return promise;
        }

        /// <summary>
        /// Rotates the carousel to a targeted mascot once off screen.
        /// </summary>
        public IPromise RotateToTargetMascot(int index)
        {
            // The index is set before the tween starts, so current-mascot getters already return
            // the target while the carousel is still turning.
            _currentMascotIndex = index;

            if (_rotationCoroutine != null)
            {
                _coroutineService.KillCoroutine(_rotationCoroutine);
            }

            IPromise promise = new Promise();
            float originalXRotation = _carouselObject.transform.localEulerAngles.y;
            float currentXRotation = 360 - (60 * index);

            // Duration is the angle difference divided by 75 degrees per second. For example,
            // going from 100 to 240 takes 140/75 ≈ 1.87 seconds. If the target is behind the
            // current angle, the absolute difference is used.
            float duration = Mathf.Abs(currentXRotation - originalXRotation) / CONSTANTROTATIONSPEED;

            Ease ease = Ease.OutCubic;

            // If speed is low, ease in and out
            if (_currentSpeed < 1)
            {
                ease = Ease.InOutCubic;
            }

            _carouselObject.transform.DOLocalRotate(new Vector3(0, currentXRotation, 0), duration, mode: RotateMode.FastBeyond360).SetEase(ease).OnComplete(promise.Resolve);
            return promise;
        }

        /// <summary>
        /// Spins the carousel faster to enter identify mode.
        /// </summary>
        public IPromise SpinToPhotos()
        {
            IPromise carouselPromise = new Promise();

            if (_rotationCoroutine != null)
            {
                _coroutineService.KillCoroutine(_rotationCoroutine);
            }

            _coroutineService.Run(SpinFasterToPhotos(carouselPromise));

            return carouselPromise;
        }

        /// <summary>
        /// Spins the carousel faster than it does during gameplay before it ends up on the photo screen.
        /// </summary>
        /// <param name="carouselPromise"> a promise of when the spin is finished</param>
        private IEnumerator<float> SpinFasterToPhotos(IPromise carouselPromise)
        {
            // The loop runs until some other code resolves carouselPromise, which nothing in this
            // method does. Speed then resets to 0.
            while (carouselPromise.State == PromiseState.Pending)
            {
                // The acceleration is 1.5 × 75 = 112.5 degrees per second squared, so from rest it
                // reaches the 180 cap in about 1.6 seconds.
                _currentSpeed += Time.deltaTime * (CONSTANTROTATIONSPEED * 1.5f);
                // Only the upper bound matters here, so the speed is capped at 180 degrees per
                // second.
                _currentSpeed = Mathf.Clamp(_currentSpeed, _currentSpeed, 180f);

                _carouselObject.transform.Rotate(0f, _currentSpeed * Time.deltaTime, 0f);
                yield return 0f;
            }

            _currentSpeed = 0;
        }

        /// <summary>
        /// Handles carousel rotation while Twirlywords is active. Speed ups the carousel over time.
        /// </summary>
        /// <returns></returns>
        private IEnumerator<float> HandleCarouselRotation(bool immediate = false)
        {
            while (true)
            {
                if (immediate == false)
                {
                    // Speeding UP code.
                    if (_prevSpeedThreshold < _currentSpeedThreshold)
                    {
                        // Acceleration stops only once speed passes the target, so it can
                        // overshoot by up to one frame's step of CONSTANTROTATIONSPEED *
                        // deltaTime.
                        if (_currentSpeed <= _speedMultipliers[_currentSpeedThreshold])
                        {
                            _currentSpeed += Time.deltaTime * CONSTANTROTATIONSPEED;
                        }
                    }


                    // Slowing DOWN code.
                    else if (_prevSpeedThreshold > _currentSpeedThreshold)
                    {
                        if (_currentSpeed >= _speedMultipliers[_currentSpeedThreshold])
                        {
                            _currentSpeed -= Time.deltaTime * CONSTANTROTATIONSPEED;
                        }
                    }
                }
                else
                {
                    // Immediate mode snaps straight to the target multiplier each frame instead of
                    // ramping toward it.
                    _currentSpeed = _speedMultipliers[_currentSpeedThreshold];
                    CalculateMusicPitch();
                }

                CalculateMusicPitch();

                // Speed is in degrees per second, so multiplying by deltaTime keeps the spin rate
                // independent of frame rate.
                _carouselObject.transform.Rotate(0f, _currentSpeed * Time.deltaTime, 0f);
                yield return 0f;

            }
        }

        /// <summary>
        /// Reset the carousel's data.
        /// </summary>
        public void Reset()
        {
            // Reset ground tiles.
            while (_tiles.Count > 0)
            {
                ITwirlyWordsTile tile = _tiles[_tiles.Count - 1];
                _tiles.Remove(tile);
                tile.Destroy();
            }

            _tiles.Clear();

            for (int i = 0; i < _mascots.Length; i++)
            {
                // Unsubscribing here pairs with the subscription in Init and prevents duplicate
                // tap handlers next round.
                _mascots[i].MascotTapEvent -= OnSubmitButtonTapped;
                _mascots[i].Reset();
            }

            // These fields are written directly, bypassing the setter, so prev and current are
            // both 1 and the coroutine neither speeds up nor slows down until the next change.
            _prevSpeedThreshold = 1;
            _currentSpeedThreshold = 1;

            _currentSpeed = 0;

            // This runs after speed is zeroed, so music returns to the minimum pitch. It requires
            // SetMusic and Setup to have been called first.
            CalculateMusicPitch();
        }

        /// <summary>
        /// Removes ground tiles.
        /// </summary>
        public void CleanupUnusedTiles()
        {
            // This only drops the references. Unlike Reset, it destroys no tiles.
            _tiles.Clear();
        }

        public void OnDestroy()
        {
            // Killing the coroutine stops it from rotating a carousel object that no longer
            // exists.
            if (_rotationCoroutine != null)
            {
                _coroutineService.KillCoroutine(_rotationCoroutine);
            }

            _rotationCoroutine = null;
            _carouselObject = null;
            _lastEnteredMascot = null;
        }
    }
}
