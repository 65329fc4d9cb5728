/*
 * A teaching token shows a letter tile, waits for one tap and then plays a scripted reveal: the
 * animal appears, fades into the letter, and the letter alternates with the animated animal while
 * audio prompts play. WaitForTap arms a fresh promise that OnDragged resolves on the first allowed
 * press, so a caller arms the token, awaits the tap and then calls TeachLetter. Each fade step
 * returns a wait promise timed to its tweens, so the sequence moves on only after the visual
 * change finishes.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;
using TMPro;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal class SoundSliderTeachingToken : SoundSliderToken
    {
        [Inject]
        private IWaitPromiseService _waitPromiseService;
        [Inject]
        private ISoundSliderAudioManager _audioManager;
        [Inject]
        private SoundSliderAudio _audioKeys;

        [SerializeField]
        private TextMeshPro _backText;
        [SerializeField]
        private SpriteRenderer _backSprite;

        /// <summary>
        /// WaitForTap hands out this promise, and the first allowed press resolves it.
        /// </summary>
        private IPromise _waitingForTap;

        public void Setup(LetterData letterData, Mesh animalMesh, Animator animalAnimator)
        {
            // The base Setup takes the animal arguments in the opposite order.
            Setup(letterData, animalAnimator, animalMesh);

            _backText.text = Letter;
            // The letter text starts fully transparent; FadeAnimalToLetter brings it in later.
            _backText.color = new Color(0, 0, 0, 0);

            IsShowingLetter = true;
            _backSprite.color = Color.white;

            // Caches the renderer's material instance so this token's animal can be color-faded on
            // its own.
            AnimalMat = AnimalMesh.GetComponent<Renderer>().material;
            AnimalMesh.mesh = animalMesh;
            // The animator object stays hidden until FadeLetterToMnemonic shows it.
            AnimalAnimator.gameObject.SetActive(false);
            AnimalAnimator.transform.localEulerAngles = Vector3.zero;
            AnimalAnimator.transform.localScale = Vector3.one * 200;
            AnimalAnimator.transform.localPosition = new Vector3(0.13f, -0.1f, 0);

            CanTap(false);
        }

        protected override void OnDragged(object sender, DraggableEventArgs args)
        {
            // Only presses count, and every press is logged with whether taps were allowed at that
            // moment.
            if (args.DragType == DraggableEventArgs.EventType.Down)
            {
                _analyticsService.Tap(args.DragPosition, ("letter_tile_"+Letter), Phoneme, AllowTaps);
                if (AllowTaps)
                {
                    // AllowTaps is cleared before resolving, so a second press cannot resolve the
                    // same promise again.
                    AllowTaps = false;
                    _waitingForTap.Resolve();
                    AudioManager.Play(_audioKeys.SFX_TokenTap);
                }
            }
        }

        public IPromise WaitForTap()
        {
            // Each call replaces the stored promise, so only the most recently returned one is
            // resolved by a tap.
            AllowTaps = true;
            _waitingForTap = new Promise();
            return _waitingForTap;
        }

        public IPromise TeachLetter()
        {
            IPromise audioPromise = Promise.Resolved();
            // The letter-to-animal cycle runs twice. audioPromise is already resolved, so its
            // steps move on at once.
            return PromiseUtilities.Sequence(

                () => ShowAnimal(),

                // Letter chorus
                () => AudioManager.PlayWithDelays(string.Format(_audioKeys.AnimalChorusX, Letter), 0.0f, 0.25f),

                // Fade animal to letter
                () => FadeAnimalToLetter(),

                // Play phoneme audio
                () => _audioManager.PlayWithDelays(_audioKeys.SayItWithMe, 0.0f, 0.25f),

                // Pause
                () => _waitPromiseService.Run(1),


                // Flip to mnemonic
                () => FadeLetterToMnemonic(),

                // Animal Animation
                () => PlayAnimalAnimation(),

                () => audioPromise,

                // Play mnemonic audio
                () => _audioManager.PlayWithDelays(_audioKeys.SayItWithMe, 0.0f, 0.25f),


                // Flip back, looped animation
                () => FadeMnemonicToLetter(),

                () => audioPromise,

                // Pause
                () => _waitPromiseService.Run(1),

                // Flip to mnemonic
                () => FadeLetterToMnemonic(),

                // Animal Animation
                () => PlayAnimalAnimation(),

                () => audioPromise,


                // Flip back
                () => FadeMnemonicToLetter()
            );
        }

        IPromise PlayAnimalAnimation()
        {
            AnimalAnimator.SetBool("IsPlaying", true);
            return Promise.Resolved();
        }

        public IPromise FadeAnimalToLetter()
        {
            float speed = 0.45f;
            // The animal and the backing fade out together over 0.45 s. The letter text fades to
            // black only after that delay, so the 0.9 s wait covers both halves.
            AnimalMat.DOColor(new Color(0, 0, 0, 0), speed);
            _backSprite.DOColor(new Color(0, 0, 0, 0), speed);
            _backText.DOColor(Color.black, speed).SetDelay(speed);
            return _waitPromiseService.Run(speed * 2);
        }

        IPromise FadeLetterToMnemonic()
        {
            float speed = 0.45f;
            _backText.DOColor(new Color(0, 0, 0, 0), speed);
            AnimalAnimator.gameObject.SetActive(true);
            return _waitPromiseService.Run(speed);
        }

        IPromise FadeMnemonicToLetter()
        {
            float speed = 0.45f;
            // The animation flag is cleared and the animal hidden at once, while the letter fades
            // back in over 0.45 s.
            AnimalAnimator.SetBool("IsPlaying", false);
            AnimalAnimator.gameObject.SetActive(false);
            _backText.DOColor(Color.black, speed);
            return _waitPromiseService.Run(speed);
        }
    }
}
