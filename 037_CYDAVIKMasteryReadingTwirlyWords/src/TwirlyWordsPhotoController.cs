/*
 * Runs the photo reward sequence. PlayPhotoSequence spins the Carousel toward the photos, flashes
 * three times, and shows the requested number of photo rigs. It then steps through each photo,
 * waiting for the player to tap the photo button before moving on. Each step is a lazily built
 * promise, so the bonus swap, tap logging and helping-hand prompt happen only when that step is
 * reached. OnButtonDown resolves the pending _photoTapPromise, which links player input to the
 * waiting step. Setup must run first to cache animators and register the button, and
 * EndPhotoSequence restores the carousel and scoreboard.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using DG.Tweening;
using System;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    public class TwirlyWordsPhotoController : MonoBehaviour
    {
        /** Injected services **/
        [Inject] private IGameAudioService _audioManager;
        [Inject] private IClickableFactory _clickableFactory { get; set; }
        [Inject] private IWaitPromiseService WaitPromiseService { get; set; }
        [Inject] private IHelpingHandService HelpingHand { get; set; }
        [Inject] private ILearningAnalyticsService _learningAnalyticsService;
        [Inject] private GameAudioData _gameAudioData;
        /** Injected services **/

        public TextureDataObject CurrentPhotoData;
        public SpriteDataObject CurrentTextData;

        /// <summary>
        /// Rig slots are indexed in step with _renderers, _text and the photo data lists. Slot 6 is
        /// the bonus rig, shown only on a bonus run.
        /// </summary>
        [SerializeField] private GameObject[] _photoRigs;
        [SerializeField] private Renderer[] _renderers;
        [SerializeField] private SpriteRenderer[] _text;
        [SerializeField] private MeshRenderer _flashRenderer;
        [SerializeField] private GameObject _photoButton;
        [SerializeField] private GameObject _helpingHandPointer;

        //bonus
        [SerializeField]
        private List<Texture2D> _bonusTextures = new List<Texture2D>();
        [SerializeField]
        private List<Texture2D> _bonusFrameTextures = new List<Texture2D>();
        [SerializeField] private Renderer _bonusFrameRenderer;
        /// <summary>
        /// Parallel to _photoRigs and filled by Setup, with null left for any empty rig slot.
        /// </summary>
        private Animator[] _animators;
        private int _resultCount;
        private IClickableController _photoClickable;
        
        /** Photo sequence stuff **/
        private Carousel _carousel;
        private Camera _camera;
        private bool _includeBonus;
        /// <summary>
        /// Pending while a step waits for a photo tap. It is replaced for every photo and resolved
        /// by OnButtonDown.
        /// </summary>
        private IPromise _photoTapPromise;

        public void Setup()
        {
            _resultCount = 0;
            _animators = new Animator[_photoRigs.Length];
            for (int i = 0; i < _photoRigs.Length; i++)
            {
                if (_photoRigs[i] != null)
                {
                    _animators[i] = _photoRigs[i].GetComponent<Animator>();
                    _photoRigs[i].SetActive(false);
                }
            }

            if (_photoButton != null)
            {
                // Clicks on the photo button feed OnButtonDown. The button stays hidden until
                // StartPhotoSequence shows it.
                _photoClickable = _clickableFactory.CreateDefault(_photoButton);
                _photoButton.SetActive(false);
                _photoClickable.ButtonClicked += OnButtonDown;
            }
        }

        public void SetPhotoData(TextureDataObject currentPhotoData)
        {
            this.CurrentPhotoData = currentPhotoData;
        }

        public void SetTextData(SpriteDataObject currentTextData)
        {
            this.CurrentTextData = currentTextData;
        }

        public void SetPhotos(int results, string word)
        {
            _resultCount = results;

            // results must not exceed the rig, renderer or text arrays or the texture and sprite
            // lists, because each index is read directly.
            for (int i = 0; i < results; i++)
            {
                _renderers[i].material.SetTexture("_MainTex", CurrentPhotoData.Textures[i]);
                _text[i].sprite = CurrentTextData.Sprites[i];
                _photoRigs[i].SetActive(true);
            }
            // The bonus rig stays hidden here; HandleNextPhoto shows it only on a bonus run.
            _photoRigs[6].SetActive(false);
        }

        public IPromise Flash(bool shouldFadeFlashOut = true)
        {
            IPromise p = new Promise();
            var mySequence = DOTween.Sequence();
            // The returned promise resolves when the flash reaches full white after 0.2 s, not
            // when the optional 0.3 s fade ends, so the caller's next step overlaps the fade.
            mySequence.Append(_flashRenderer.material.DOColor(new Color(1f, 1f, 1f, 1f), .2f).OnComplete(p.Resolve));
            if (shouldFadeFlashOut)
            {
                mySequence.Append(_flashRenderer.material.DOColor(new Color(1f, 1f, 1f, 0f), .3f));
            }
            mySequence.Play();
            return p;
        }

        public void PlayRotateAnim()
        {
            for (int i = 0; i < _resultCount; i++)
            {
                _animators[i].SetTrigger("Play");
            }

            if (_includeBonus)
            {
                _animators[6].SetTrigger("Play");
            }
        }

        void Start()
        {
            Reset();
        }

        public void Reset()
        {
            // Only the first _resultCount rigs are hidden before the count is cleared; the bonus
            // rig is left as it is.
            for (var i = 0; i < _resultCount; i++)
            {
                _photoRigs[i].gameObject.SetActive(false);
            }
            _resultCount = 0;
        }

        internal IPromise PlayPhotoSequence(string currentWord, int numOfPhotos, bool includeBonus, Carousel carousel, Camera camera, bool isLastRound)
        {
            //setup vars
            this._carousel = carousel;
            this._camera = camera;
            this._includeBonus = includeBonus;

            this._carousel.Init(TwirlyWordsGameDataPayload.GameMode.photos);

            //pause everything and set up the photo sequence
            //rotate wheel in the background
            IPromise spinPromise = this._carousel.SpinToPhotos();

            List<Func<IPromise>> photoTapSequence = new List<Func<IPromise>>();

            // The first photo turns more slowly (1.5 s, OutQuad) and without the change sound. For
            // example, numOfPhotos 4 gives index 0 here, 1 and 2 from the loop, and 3 as the last
            // step.
            photoTapSequence.Add(() => this.HandleNextPhoto(0, false, Ease.OutQuad, 1.5f));
            for (var i = 1; i < numOfPhotos - 1; i++)
            {
                // The loop counter is copied because a C# for variable is shared by all
                // iterations; capturing i would give every step its final value.
                int photoIndex = i;
                photoTapSequence.Add(() =>
                {
                    _audioManager.Play(_gameAudioData.SFXKeys.SfxPhotoChange);
                    return this.HandleNextPhoto(photoIndex, false, Ease.InOutSine, 0.6f);
                });
            }
            photoTapSequence.Add(() =>
            {
                _audioManager.Play(_gameAudioData.SFXKeys.SfxPhotoChange);
                // The last regular photo is flagged as last only when no bonus step follows.
                return this.HandleNextPhoto(numOfPhotos - 1, !this._includeBonus, Ease.InOutSine, 0.6f);
            }
                );

            if (this._includeBonus)
            {
                photoTapSequence.Add(() => {
                    _audioManager.Play(_gameAudioData.NarratorVOSharedKeys.NarrNormalYayYouEarnedASpecialPhoto);
                    _audioManager.Play(_gameAudioData.SFXKeys.SfxPhotoChange);
                    _audioManager.Play(_gameAudioData.SFXKeys.SfxExtendedPlayWin);
                    // The bonus step turns back to index 0 with narration and win sounds; any rig
                    // swap happened earlier, when photo index 3 was handled.
                    return this.HandleNextPhoto(0, true, Ease.InOutSine, 0.6f);
                });
            }

            //start things
            WaitPromiseService.Run(0.2f).Then(() => _audioManager.Play(_gameAudioData.SFXKeys.SfxPhotoSequenceIntro));
            return PromiseUtilities.Sequence(
                () => WaitPromiseService.Run(0.4f),
                () => Flash(),
                () => WaitPromiseService.Run(0.35f),
                () => Flash(),
                () => WaitPromiseService.Run(0.3f),
                () => Flash(),
                () => { spinPromise.Resolve(); 
                        return this.StartPhotoSequence(numOfPhotos, currentWord);
                      },
                () => PromiseUtilities.Sequence(photoTapSequence),
                () => Flash(!isLastRound),
                this.EndPhotoSequence
            );
        }

        private IPromise StartPhotoSequence(int _numOfPhotos, string _currentWord)
        {
            //move photo and score stuffs into view
            this._carousel.SetMascotsVisible(false);
            // The scoreboard is moved to x -5 while the photos show; EndPhotoSequence returns it
            // to the origin.
            this._carousel.RobotScoreboard.transform.localPosition = new Vector3(-5, 0, 0);

            this._carousel.RobotScoreboard.ResetCheckmarks();

            //make photos visible
            this.SetPhotos(_numOfPhotos, _currentWord);

            //start flash anim
            _camera.GetComponent<Animator>().SetTrigger("PhotoSequence");

            //start photo idle anim
            this.PlayRotateAnim();

            _photoButton.SetActive(true);
            this._carousel.SetRotationTo(0);

            return Promise.Resolved();
        }

        private IPromise HandleNextPhoto(int j, bool last = false, Ease ease = Ease.InOutSine, float time = 0.6f)
        {
            List<Func<IPromise>> steps = new List<Func<IPromise>>();

            // Tween to next photo
            steps.Add(() => {
                // Each step logs a tap at the helping-hand pointer, restarts the rig animations,
                // then turns to photo j.
                _learningAnalyticsService.LogTap(_helpingHandPointer.transform.position, true, "photo");
                PlayRotateAnim();
                return this._carousel.RotateToPhoto(j, ease, time);
            });

            // Tap to continue
            steps.Add(() => {
                // Shows the helping hand and returns a fresh pending promise, so the step finishes
                // only when OnButtonDown resolves it.
                HelpingHand.Show(_helpingHandPointer.transform.position, true);

                //wait for player to tap photo
                _photoTapPromise = new Promise();
                return _photoTapPromise;
            });

            // On a bonus run, reaching photo index 3 hides rig 0 and shows rig 6. One random index
            // picks both the texture and the frame, so _bonusTextures must not be empty and
            // _bonusFrameTextures needs at least as many entries.
            if (j == 3 && _includeBonus)
            {
                _photoRigs[0].SetActive(false);
                _photoRigs[6].SetActive(true);
                int r = UnityEngine.Random.Range(0, _bonusTextures.Count);
                _renderers[6].material.SetTexture("_MainTex",
                   _bonusTextures[r]);
                _bonusFrameRenderer.material.SetTexture("_MainTex",
                   _bonusFrameTextures[r]);
                _text[6].sprite = null;
            }

            return PromiseUtilities.Sequence(steps);
        }
        //End bonus

        private void OnButtonDown(object sender, ClickableEventArgs args)
        {
            // Taps that arrive while no photo step is waiting are ignored.
            if (_photoTapPromise != null && _photoTapPromise.State == PromiseState.Pending)
            {
                //hide helping hand
                HelpingHand.Hide();
                //resolve promise
                _photoTapPromise.Resolve();
            }
        }

        private IPromise EndPhotoSequence()
        {
            // Stops the bonus narration in case it is still playing, then resets the camera
            // animator from its photo state.
            _audioManager.Stop(_gameAudioData.NarratorVOSharedKeys.NarrNormalYayYouEarnedASpecialPhoto, false);
            //flash anim
            _camera.GetComponent<Animator>().SetTrigger("Reset");

            //move stuff back
            this._carousel.SetMascotsVisible(true);
            this._carousel.RobotScoreboard.transform.transform.localPosition = new Vector3(0, 0, 0);

            //reset photos
            this._carousel.SetRotationTo(0);
            _photoButton.SetActive(false);
            return Promise.Resolved();
        }
    }

    internal class TwirlyWordsPhotoController_photoController
    {
    }
}
