/*
 * Runs one sound-slider board. Init places each blurt on a slot point, hides and numbers the
 * tokens, and picks the collected-token layout from the blurt count. SetupRound shuffles the
 * round's letters onto the tokens, marks the target token and subscribes to the current blurt's
 * slide and nearest-token events. OnSlide then compares the blurt's letter with the chosen token's
 * letter and passes the outcome to the OnRoundCorrect or OnRoundWrong callback. The intro and
 * outro stagger token reveals and hides, then return a wait promise that runs until one second
 * past the last delay.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Animals;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using UnityEngine;
using static CYDAVIK.Mastery.Reading.SoundSlider.SoundSliderBlurt;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal class SoundSliderBoard : MonoBehaviour
    {
        [Inject] IInjector _injector;
        [Inject] IWaitPromiseService _waitPromiseService;
        [Inject] ISoundSliderBlackFade _blackFade;
        [Inject] IGameAudioService _audioPlayer;
        [Inject] IGameCoroutineService _coroutineService;
        [Inject] SoundSliderAudio _audioKeys;
        [Inject] AnimalLettersContainer _animalLetterContainer;
        [Inject] AnimalMeshContainer _animalMeshContainer;

        [SerializeField] List<SoundSliderToken> _tokens;
        [SerializeField] List<Transform> _slotPoints;

        [SerializeField] List<Transform> _collectedTokenPoints_4;
        [SerializeField] List<Transform> _collectedTokenPoints_5;
        [SerializeField] List<Transform> _collectedTokenPoints_6;

        [SerializeField] GameObject _collectedTokenSlots_4;
        [SerializeField] GameObject _collectedTokenSlots_5;
        [SerializeField] GameObject _collectedTokenSlots_6;

        [SerializeField] Transform _centerDropPoint;
        [SerializeField] Transform _gutterAnchor;
        [SerializeField] GameObject _blackFadeGameObject;

        [SerializeField] ParticleSystem _trailParticle;
        [SerializeField] ParticleSystem _tileParticle;
        [SerializeField] ParticleSystem _slotParticle;
        [SerializeField] Animator _cameraAnim;
        [SerializeField] GameObject _light;

        [SerializeField] List<DiscoTileGroupController> _discoTileGroupControllers;

        public ParticleSystem TrailParticle { get { return _trailParticle; } }
        public ParticleSystem SlotParticle { get { return _slotParticle; } }

        public SoundSliderToken TargetToken { get; private set; }
        public Transform CenterDropPoint { get { return _centerDropPoint; } }
        public List<DiscoTileGroupController> DiscoTileGroupControllers { get { return _discoTileGroupControllers; } }

        public delegate IPromise OnRoundCorrectDelegate(SoundSliderToken token);
        public OnRoundCorrectDelegate OnRoundCorrect;

        public delegate IPromise OnRoundWrongDelegate(SoundSliderToken token);
        public OnRoundWrongDelegate OnRoundWrong;

        List<Transform> _collectedTokenPoints;
        /// <summary>
        /// Starts at -1 so that the first GetFreeCorrectTokenSlot call pre-increments it to index
        /// 0.
        /// </summary>
        int _collectedTokenIndex = -1;

        ISoundSliderBlurt _blurt;

        internal void Init(List<ISoundSliderBlurt> blurts)
        {
            _blackFade.SetGameObject(_blackFadeGameObject);
            for (int i = 0; i < blurts.Count; i++)
            {
                // Blurt i sits on slot point i, so _slotPoints needs at least as many entries as
                // there are blurts.
                blurts[i].SetParent(_slotPoints[i], false);
                // Every blurt gets the first slot point as an anchor, not its own slot point.
                blurts[i].SetAnchors(_slotPoints[0], CenterDropPoint, _gutterAnchor);
            }

            for (int x = 0; x < _tokens.Count; x++)
            {
                _tokens[x].gameObject.SetActive(false);
                _tokens[x].SetLaneIndex(x);
            }

            // A count of 5 or 6 selects the matching layout, and any other count, including fewer
            // than 4, falls back to the 4-slot layout.
            if (blurts.Count == 5)
            {
                _collectedTokenPoints = _collectedTokenPoints_5;
                _collectedTokenSlots_4.SetActive(false);
                _collectedTokenSlots_5.SetActive(true);
                _collectedTokenSlots_6.SetActive(false);
            }
            else if (blurts.Count == 6)
            {
                _collectedTokenPoints = _collectedTokenPoints_6;
                _collectedTokenSlots_4.SetActive(false);
                _collectedTokenSlots_5.SetActive(false);
                _collectedTokenSlots_6.SetActive(true);
            }
            else
            {
                _collectedTokenPoints = _collectedTokenPoints_4;
                _collectedTokenSlots_4.SetActive(true);
                _collectedTokenSlots_5.SetActive(false);
                _collectedTokenSlots_6.SetActive(false);
            }

            
        }

        internal void SetupRound(SoundSliderRoundDataPayload roundDataPayload, ISoundSliderBlurt blurt)
        {
         
            // Copying keeps the shuffle from reordering the payload's list. Token i takes
            // options[i], so there must be at least as many letters as tokens.
            List<LetterData> options = new List<LetterData>(roundDataPayload.AllLetters);
            CollectionUtilities.Shuffle(options);

            for (int i = 0; i < _tokens.Count; i++)
            {
                _injector.Inject(_tokens[i]);
                LetterData letterData = options[i];

                Animator animal = null;
                Mesh animalModel = null;

                // Only the token whose letter matches the target letter gets an animal and a mesh.
                // The other tokens get null for both.
                if (letterData.Letter == roundDataPayload.Target.Letter)
                {
                    animal = _animalLetterContainer.CreateAnimal(letterData.Letter);
                    animalModel = _animalMeshContainer.CreateAnimalMesh(letterData.Letter);
                }

                _tokens[i].Setup(letterData, animal, animalModel);

                // The target is matched by phoneme rather than by letter. If several options share
                // the phoneme, the last one wins. If none does, TargetToken keeps its value from
                // an earlier round.
                if (options[i].Phoneme == roundDataPayload.Target.Phoneme)
                {
                    TargetToken = _tokens[i];
                }
            }

            _blurt = blurt;
            // These subscriptions route the blurt's slide to OnSlide and let the blurt ask the
            // board for the nearest token.
            _blurt.OnSlide += OnSlide;
            _blurt.GetClosestToken += GetClosestToken;
        }

        public IPromise RoundIntro()
        {
            // With 4 tokens the reveals start at 0, 0.1, 0.2 and 0.3 s. The delay ends at 0.4, so
            // the wait runs 1.4 s.
            float delay = 0f;
            
            foreach (SoundSliderToken token in _tokens)
            {
                token.Reveal(delay);
                delay += 0.1f;
            }

            _audioPlayer.Play(_audioKeys.SFX_TokensRaise);

            return _waitPromiseService.Run(delay + 1f);
        }

        public void PlayCameraIntro()
        {
            // The animator is enabled before the trigger is set, so the trigger can take effect if
            // the animator was disabled.
            _cameraAnim.enabled = true;
            _cameraAnim.SetTrigger("Intro");
        }
        public void PlayCameraOutro() {
            _cameraAnim.enabled = true;
            _cameraAnim.SetTrigger("Outro");
        }

        public void TurnOnLight()
        {
            _light.SetActive(true);
        }

        /// <summary>
        /// Only the x distance is compared. On a tie the earlier token in _tokens wins. Returns
        /// null when there are no tokens or all of them are 100000 or more away.
        /// </summary>
        private SoundSliderToken GetClosestToken(Vector3 worldPosition)
        {
            SoundSliderToken closestToken = null;
            float closestDistance = 100000;

            foreach(SoundSliderToken token in _tokens)
            {
                float distance = Mathf.Abs(worldPosition.x - token.transform.position.x);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestToken = token;
                }
            }

            return closestToken;
        }

        void OnSlide(SoundSliderToken token)
        {
            // Both callbacks are invoked without a null check, so they must be assigned before any
            // slide. A correct slide turns the blurt into a tile before the callback runs. A wrong
            // slide runs the callback first and then sends the blurt down the gutter.
            bool isCorrect = _blurt.Letter == token.Letter;
            if (isCorrect)
            {
                _blurt.PlayPhoneme(0f);
                _blurt.TurnIntoTile();
                OnRoundCorrect(token);
            }
            else
            {
                OnRoundWrong(token);
                _blurt.TravelGutterToReturnShoot();
            }
        }

        internal IPromise WiggleTargetToken()
        {
            // Returns the wiggle animation's promise for whichever token SetupRound last marked as
            // target.
            return GameAnimationUtilities.Wiggle(TargetToken, _coroutineService);
        }

        internal IPromise RoundOutro(List<ISoundSliderBlurt> blurts)
        {
            float delay = 0f;
            // Uses the same 0.1 s stagger as RoundIntro, but for hiding.
            foreach (SoundSliderToken token in _tokens)
            {
                token.Hide(delay);
                delay += 0.1f;
            }

            _audioPlayer.Play(_audioKeys.SFX_TokensSink);

            delay = 0f;
            // The loop starts at 1, so blurt i moves to slot i-1 and the queue advances by one
            // place. Blurt 0 is not moved here. Each step adds a random 0.03 to 0.1 s to the
            // delay.
            for (int i = 1; i < blurts.Count; i++)
            {
                blurts[i].SetParent(_slotPoints[i-1], false);
                blurts[i].ShiftToSlot(_slotPoints[i-1].position, 0.001f, 0.4f, delay);
                delay += UnityEngine.Random.Range(0.03f, 0.1f);
            }

            return _waitPromiseService.Run(delay + 1f);
        }

        /// <summary>
        /// Slots are handed out in order. On the 4-slot layout, the fourth call returns index 3,
        /// and a fifth call indexes past the list, which makes the List indexer throw.
        /// </summary>
        internal Transform GetFreeCorrectTokenSlot()
        {
            _collectedTokenIndex++;
            return _collectedTokenPoints[_collectedTokenIndex];
        }

        internal void ToggleTokensTappable(bool canTap)
        {
            foreach (SoundSliderToken token in _tokens)
            {
                token.CanTap(canTap);
            }
        }

        internal ISoundSliderTile TurnTargetTokenIntoTile()
        {
            // The tile comes from the current round's blurt and is revealed on the target token.
            // The tile particle is moved there before it plays.
            ISoundSliderTile tile = _blurt.TurnIntoTile();
            tile.Reveal(TargetToken);
            _tileParticle.transform.position = TargetToken.transform.position;
            _tileParticle.Play();

            return tile;
        }
    }
}
