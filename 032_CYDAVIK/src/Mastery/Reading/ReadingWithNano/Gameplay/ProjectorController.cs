/*
 * Drives a Unity projector scene for a story-reading game. It switches the room lighting and
 * eraser material, fires Animator triggers for the intro, projector-on, page-turn and outro
 * sequences, loads story and dialogue sprites, and fills a fixed row of TextController objects
 * with a sentence's words. Services arrive through SetServices and the sprite source through
 * SetSprites, and both must be set before the sequence coroutines or sprite loaders run, because
 * those dereference them without checks. Sprites come either from asset bundles via the injected
 * asset service, resolved later through promises, or straight from the SpriteDictionary, resolved
 * at once. A loaded story sprite is staged in _nextMaterial and is only shown once
 * SetRotatorMaterial copies it to the renderers.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ReadingWithNano.ScriptableDictionaries;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld;
using System;
using System.Collections;
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using CYDAVIK.Promises.V1.Core;
using UnityEngine.UI;
using UnityEngine.U2D;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    class ProjectorController : MonoBehaviour
    {
        [SerializeField]
        Camera MainCamera;

        [SerializeField]
        public CameraCoordinator CameraCoordinator;

        [SerializeField]
        public DragAndDrop SliderScript;

        [SerializeField]
        private Animator _projectorFX;

        [SerializeField]
        private Animator _bgFX;

        [SerializeField]
        private Animator _screenAnimator;

        [SerializeField]
        private GameObject _intro;

        public Animator IntroAnimator;
        public Animator OutroAnimator;

        public Animator[] ShadowAnimators;
        public Animator[] OutroAnimatorsPrefabArray;

        /// <summary>
        /// Receives the same Intro and Outro triggers as OutroAnimatorsPrefabArray, in the same
        /// calls.
        /// </summary>
        [SerializeField]
        private Animator[] _outroAnimatorsArray;

        [SerializeField]
        private ParticleSystem _leftButtonFX;

        [SerializeField]
        private ParticleSystem _rightButtonFX;

        [SerializeField]
        private Animator _dialoguePopUpAnimator;

        [SerializeField]
        private GameObject _dialoguePopUpGO;

        private Animator _projectorAnimator;

        private Animator _cameraAnimator;

        public Transform EarButton;
        public Transform FFButton;

        public Transform Slider;
        public Transform SliderEndPosition;

        [SerializeField]
        private Image _dialogueImg;

        /// <summary>
        /// Staging slot for the next story sprite: SetNextMaterial and SetNanoGoodbyeImage write
        /// it, and nothing is displayed until SetRotatorMaterial reads it.
        /// </summary>
        private Sprite _nextMaterial;

        [SerializeField]
        private SpriteRenderer _imageRenderer;

        [SerializeField]
        private SpriteRenderer _blurRenderer;

        [SerializeField]
        private SpriteRenderer _imageNextRenderer;

        private Sprite[] _storyMaterials;

        [SerializeField]
        private Sprite _nanoGoodbyeImg;

        public TextController[] TextControllers
        {
            get
            {
                return _textControllers;
            }
        }

        [SerializeField]
        private GameObject _playButtonFlash;

        [SerializeField]
        private GameObject _playButtonOff;

        [SerializeField]
        private GameObject _playButtonOn;

        [SerializeField]
        private GameObject _ffButtonFlash;

        [SerializeField]
        private GameObject _ffButtonOff;

        [SerializeField]
        private GameObject _ffButtonOn;

        [SerializeField]
        private ReadOutLoudIcon ReadOutLoudIcon;

        [SerializeField]
        private GameObject _sentenceEndpoint;

        [SerializeField]
        TextController[] _textControllers;

        /// <summary>
        /// Copied from the sentenceCount argument of SetStoryText and exposed read-only through
        /// SentenceNumber.
        /// </summary>
        private int _sentenceNumber;

        [Inject] protected IGameAssetService _gameAssetService;

        public int SentenceNumber
        {
            get
            {
                return _sentenceNumber;
            }
        }

        /// <summary>
        /// Cleared by each SetStoryText call; this class never sets it back to true.
        /// </summary>
        public bool Resetting = false;

        Dictionary<string, Sprite[]> _storyToMaterials;
 
        public bool AllowTaps = false;
        public bool EchoMode = false;

        private Color _ffColour, _playColour;

        public int SliderIndex;

        public SpriteDictionary _spriteDictionary;

        [SerializeField]
        private MeshRenderer _eraserRenderer;

        [SerializeField]
        private Material _eraserDark;

        [SerializeField]
        private Material _eraserLight;

        [SerializeField]
        private GameObject _wallLight;

        [SerializeField]
        private GameObject _wallDark;

        /// <summary>
        /// Bundle keys for the last two SetNextMaterial calls: previous takes the old current at
        /// the start of a call, and current is updated only after the bundle request settles, so
        /// after call N finishes previous holds call N-1's bundle for UnloadPreviousMaterial.
        /// </summary>
        private string previousAssetBundleKey;
        private string currentAssetBundleKey;

        private IGameAudioService _audioService;

        private IGameCoroutineService _coroutineService;

        public Transform Room;

        public Animator ProjectorAnimator_V2;

        public Animator ScreenAnimator_V2;

        public GameObject Confetti;

        /// <summary>
        /// Requires an Animator on this GameObject and one on MainCamera; the camera is also handed
        /// to the slider's drag script so it can work in that camera's space.
        /// </summary>
        void Awake()
        {
            AllowTaps = true;
            _projectorAnimator = GetComponent<Animator>();
            _cameraAnimator = MainCamera.GetComponent<Animator>();
            SliderScript.GameCamera = MainCamera;
        }

        /// <summary>
        /// Chains the first story sprite, then shows it on all renderers, then loads dialogue
        /// sprite 0; each step waits for the previous promise, so in bundle mode nothing is shown
        /// until the atlas has loaded.
        /// </summary>
        public void SetUpStoryMaterials(string materialList)
        {
            SetNextMaterial(0).Then(x => SetRotatorMaterial())
                .Then(x => { SetNextDialogue(0); });
        }

        /// <summary>
        /// Stores the audio and coroutine services used by the intro, outro and projector-on
        /// coroutines, and injects dependencies into the read-out-loud icon; call this before any
        /// of those sequences.
        /// </summary>
        public void SetServices(IGameAudioService service, IGameCoroutineService coroutineService, CYDAVIK.KrakenIoc.Core.V1.Interfaces.IInjector injector)
        {
            _coroutineService = coroutineService;
            _audioService = service;
            injector.Inject(ReadOutLoudIcon);
        }

        /// <summary>
        /// Outro coroutine: turns the room back to light, switches the camera to the intro/outro
        /// view and starts its outro animation, shuts the projector and screen off, triggers every
        /// outro animator and plays the outro sound.
        /// </summary>
        public IEnumerator<float> PlayProjectorOutro()
        {
            Confetti.SetActive(true);
            _bgFX.SetTrigger("On");
            _wallLight.SetActive(true);
            _wallDark.SetActive(false);
            ChangeToLightMaterials();
            _cameraAnimator.SetTrigger("toIntroOutro");
            PlayOutroCameraAnimation();
            _projectorFX.SetTrigger("Off");
            _screenAnimator.SetTrigger("Off");
            foreach (Animator animator in OutroAnimatorsPrefabArray)
            {
                animator.SetTrigger("Outro");
            }

            foreach (Animator animator in _outroAnimatorsArray)
            {
                animator.SetTrigger("Outro");
            }
            _audioService.Play("DROLA_ChewyOutro_Short_WithMusic_SFX");
            // Yields once per step until layer 0 of the camera Animator reaches a state tagged
            // "Finished"; if no such state is reached the coroutine never ends.
            while (!_cameraAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Finished"))
            {
                yield return 0.0f;
            }
        }

        /// <summary>
        /// Only stores the dictionary; the returned promise is already resolved, so callers can
        /// chain on it with no wait.
        /// </summary>
        public IPromise SetSprites(SpriteDictionary sprites)
        {
            _spriteDictionary = sprites;
            return Promise.Resolved();
        }

        /// <summary>
        /// Puts word i of the text on controller i and blanks the rest, then flags as last the
        /// controller whose _wordIndex equals the final word's index. Example: "The cat sat" with
        /// five controllers gives 0–2 the words, 3–4 an empty string, and LastWord on the one with
        /// _wordIndex 2.
        /// </summary>
        public void SetStoryText(string text, int sentenceCount)
        {
            _sentenceNumber = sentenceCount;
            Resetting = false;
            // Splits on single spaces only, so a double space yields an empty word that still
            // takes a controller; an empty text gives one empty word.
            string[] words = text.Split(' ');
            for (int i = 0; i < _textControllers.Length; i++)
            {
                if (i < words.Length)
                {
                    _textControllers[i].SetWord(words[i]);
                }
                else
                {
                    _textControllers[i].SetWord("");
                }
                if (_textControllers[i]._wordIndex == words.Length - 1)
                {
                    _textControllers[i].LastWord = true;
                }
                else
                {
                    _textControllers[i].LastWord = false;
                }
            }
        }

        public void DisableAllTextObjects()
        {
            foreach (TextController textControl in _textControllers)
            {
                textControl.gameObject.SetActive(false);
            }
        }

        public void SetEndText()
        {
            foreach (TextController textControl in _textControllers)
            {
                textControl.SetWord("");
            }
        }

        /// <summary>
        /// Despite its parameter name, name is an index: in bundle mode it selects Entries[name]
        /// for bundle and atlas names, otherwise its string form is the dictionary key.
        /// </summary>
        public IPromise<Sprite> SetNextMaterial(int name)
        {
            previousAssetBundleKey = currentAssetBundleKey;

            var spritePromise = new Promise<Sprite>();
            Sprite cardSprite = null;
            if (_spriteDictionary.UseDynamicBundles)
            { 
                _gameAssetService.GetAssetBundle(_spriteDictionary.Entries[name].BundleName)
                       .Then(x => {
                           x.LoadAssetAsync<SpriteAtlas>(_spriteDictionary.Entries[name].AssetName).completed += z => {
                               // Only the first sprite of the atlas is copied out and used.
                               Sprite[] spriteArray = new Sprite[1];
                               ((z as AssetBundleRequest).asset as SpriteAtlas).GetSprites(spriteArray);
                               cardSprite = spriteArray[0];
                               _nextMaterial = cardSprite;
                               spritePromise.Resolve(_nextMaterial);
                           };
                       })
                       .Finally(() => {
                           // Runs whether the bundle request succeeds or fails, so the current key
                           // moves on either way.
                           currentAssetBundleKey = _spriteDictionary.Entries[name].BundleName;
                       });
            }

            else
            {
                // On a failed lookup _nextMaterial keeps the earlier sprite, and the promise
                // resolves with that older sprite.
                if (_spriteDictionary.TryGetValue(name.ToString(), out cardSprite))
                {
                    _nextMaterial = cardSprite;

                }
                spritePromise.Resolve(_nextMaterial);
            }
            return spritePromise;
        }

        /// <summary>
        /// Only has an effect in bundle mode after at least two SetNextMaterial calls have updated
        /// the keys; the bundle currently in use is left loaded.
        /// </summary>
        public void UnloadPreviousMaterial()
        {
            if (_spriteDictionary.UseDynamicBundles && !string.IsNullOrEmpty(previousAssetBundleKey))
            {
                _gameAssetService.UnloadBundle(previousAssetBundleKey);
            }
        }

        /// <summary>
        /// Shows a dialogue panel sprite on _dialogueImg; in bundle mode the index is not used and
        /// the atlas named PanelBundleName is loaded from the bundle of the same name.
        /// </summary>
        public IPromise<Sprite> SetNextDialogue(int name)
        {
            var spritePromise = new Promise<Sprite>();
            Sprite cardSprite = null;
            if (_spriteDictionary.UseDynamicBundles)
            {
                _gameAssetService.GetAssetBundle(_spriteDictionary.PanelBundleName)
                    .Then(x => {
                        x.LoadAssetAsync<SpriteAtlas>(_spriteDictionary.PanelBundleName).completed += z => {
                           Sprite[] spriteArray = new Sprite[1];
                           ((z as AssetBundleRequest).asset as SpriteAtlas).GetSprites(spriteArray);
                           cardSprite = spriteArray[0];
                           _dialogueImg.sprite = cardSprite;
                           spritePromise.Resolve(_dialogueImg.sprite);
                        };
                    });                
            }
            else
            {
                if(_spriteDictionary.TryGetValue(name.ToString(), out cardSprite))
                {
                    _dialogueImg.sprite = cardSprite;
                }
                // Resolves with whatever the image currently shows, so a failed lookup yields the
                // previous dialogue sprite.
                spritePromise.Resolve(_dialogueImg.sprite);
            }
            return spritePromise;
        }

        /// <summary>
        /// Loads a sprite straight into the next-image renderer without touching _nextMaterial, so
        /// a later SetRotatorMaterial does not show it.
        /// </summary>
        public IPromise<Sprite> SetNextImageRenderer(int name)
        {
            var spritePromise = new Promise<Sprite>();
            Sprite cardSprite = null;
            if (_spriteDictionary.UseDynamicBundles)
            {
                _gameAssetService.GetAssetBundle(_spriteDictionary.Entries[name].BundleName)
                    .Then(x => {
                        x.LoadAssetAsync<SpriteAtlas>(_spriteDictionary.Entries[name].AssetName).completed += z => {
                            Sprite[] spriteArray = new Sprite[1];
                            ((z as AssetBundleRequest).asset as SpriteAtlas).GetSprites(spriteArray);
                            cardSprite = spriteArray[0];
                            _imageNextRenderer.sprite = cardSprite;
                            spritePromise.Resolve(cardSprite);
                        };
                    });
            }
            else
            {
                if(_spriteDictionary.TryGetValue(name.ToString(), out cardSprite))
                {
                    _imageNextRenderer.sprite = cardSprite;
                }
                // Unlike the other loaders, resolves with the lookup's out value rather than the
                // renderer's sprite, while the renderer keeps its old sprite when the lookup
                // fails.
                spritePromise.Resolve(cardSprite);
            }
            return spritePromise;
        }

        /// <summary>
        /// Stages the goodbye sprite; it appears only after SetRotatorMaterial.
        /// </summary>
        public void SetNanoGoodbyeImage()
        {
            _nextMaterial = _nanoGoodbyeImg;
        }

        /// <summary>
        /// Copies the staged sprite to the main, blur and next renderers together so all three
        /// match.
        /// </summary>
        public void SetRotatorMaterial()
        {
            _imageRenderer.sprite = _nextMaterial;
            _blurRenderer.sprite = _nextMaterial;
            _imageNextRenderer.sprite = _nextMaterial;
        }

        public void TurnStoryPage()
        {
            _projectorAnimator.SetTrigger("Next");
        }

        /// <summary>
        /// Intro coroutine: hides all word objects, triggers Intro on every shadow and outro
        /// animator and on IntroAnimator, starts the camera intro and plays the intro sound.
        /// </summary>
        public IEnumerator<float> PlayIntroV1()
        {
            DisableAllTextObjects();
            foreach (Animator shadowAnimator in ShadowAnimators)
            {
                shadowAnimator.SetTrigger("Intro");
            }

            foreach (Animator animator in OutroAnimatorsPrefabArray)
            {
                animator.SetTrigger("Intro");
            }

            foreach (Animator animator in _outroAnimatorsArray)
            {
                animator.SetTrigger("Intro");
            }
            IntroAnimator.SetTrigger("Intro");
            PlayIntroCameraAnimation();
            _audioService.Play("DROLA_ChewyIntro_Short_WithMusic_SFX");
            // Waits frame by frame for IntroAnimator, not the camera, to reach a state tagged
            // "Finished" on layer 0.
            while (!IntroAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Finished"))
            {
                yield return 0.0f;
            }

        }

        /// <summary>
        /// true moves the camera to the intro/outro view, false to the in-game view.
        /// </summary>
        public void ToggleCamera(bool toggle)
        {
            if (toggle)
            {
                _cameraAnimator.SetTrigger("toIntroOutro");
            }
            else
            {
                _cameraAnimator.SetTrigger("toInGame");
            }
        }

        void PlayIntroCameraAnimation()
        {
            _cameraAnimator.SetTrigger("IntroPlay");
        }

        public void PlayOutroCameraAnimation()
        {
            _cameraAnimator.SetTrigger("OutroPlay");
        }

        /// <summary>
        /// Projector-on coroutine: darkens the room and eraser, waits 1.2 seconds, turns projector
        /// and screen on, then loads the first story image and focuses the projector.
        /// </summary>
        public IEnumerator<float> ProjectorOnSequence()
        {
            _audioService.Play("DROLA_Intro_LightOff_SFX_010720");
            _bgFX.SetTrigger("Off");
            _wallLight.SetActive(false);
            _wallDark.SetActive(true);
            ChangeToDarkMaterials();
            yield return _coroutineService.WaitForSeconds(1.2f);

            _projectorFX.SetTrigger("On");
            _screenAnimator.SetTrigger("On");

            bool WaitingFlag = true;
            // Focus fires in Finally whether or not the load succeeds, but only a successful load
            // clears the flag that ends the wait below.
            SetNextImageRenderer(0)
                .Then(x => {
                    WaitingFlag = false;
                    })
                .Finally(()=>{
                    _projectorAnimator.SetTrigger("Focus");
                });

            // Polls every 0.1 seconds instead of waiting on the promise, so the coroutine ends
            // only after the image load resolves; the do-while always waits at least once.
            do
            {
                yield return _coroutineService.WaitForSeconds(0.1f);
            }
            while (WaitingFlag);
        }

        /// <summary>
        /// Activates the pop-up GameObject before its Activate trigger so the Animator is enabled
        /// to act on it; nothing happens when no animator is assigned.
        /// </summary>
        public void ActivateEndDialogue()
        {
            if (_dialoguePopUpAnimator != null)
            {
                ToggleEndDialogueGO(true);
                _dialoguePopUpAnimator.SetTrigger("Activate");
            }

        }

        public void DeactivateEndDialogue()
        {
            if (_dialoguePopUpAnimator != null)
            {
                _dialoguePopUpAnimator.SetTrigger("Deactivate");
            }
        }

        public void ToggleEndDialogueGO(bool toggle)
        {
            if (_dialoguePopUpGO != null)
            {
                _dialoguePopUpGO.SetActive(toggle);
            }
        }

        /// <summary>
        /// true gives the play button its off look and false its on look; nothing changes unless
        /// all three button objects and OutroAnimator are assigned. The flash is hidden by the true
        /// branch but not restored by the false branch.
        /// </summary>
        public void TogglePlayButton(bool toggle)
        {
            if (_playButtonFlash != null && _playButtonOff != null && _playButtonOn != null && OutroAnimator != null)
            {
                if (toggle)
                {
                    _playButtonFlash.SetActive(false);
                    _playButtonOff.SetActive(true);
                    _playButtonOn.SetActive(false);

                    // Both triggers are reset first because an unconsumed Unity trigger stays set
                    // and could fire the opposite transition later.
                    OutroAnimator.ResetTrigger("BtnLeft_On");
                    OutroAnimator.ResetTrigger("BtnLeft_Off");

                    OutroAnimator.SetTrigger("BtnLeft_Off");
                }
                else
                {
                    _playButtonOff.SetActive(false);
                    _playButtonOn.SetActive(true);
                    OutroAnimator.ResetTrigger("BtnLeft_On");
                    OutroAnimator.ResetTrigger("BtnLeft_Off");

                    OutroAnimator.SetTrigger("BtnLeft_On");

                }
            }
        }

        public void EnablePlayButtonFlash()
        {
            if(_playButtonFlash != null)
            {
                _playButtonFlash.SetActive(true);
            }
            
        }

        /// <summary>
        /// Same pattern as TogglePlayButton for the fast-forward button, with BtnRight triggers on
        /// OutroAnimator.
        /// </summary>
        public void ToggleFFButton(bool toggle)
        {
            if (_ffButtonFlash != null && _ffButtonOff != null && _ffButtonOn != null && OutroAnimator != null)
            {
                if (toggle)
                {
                    _ffButtonFlash.SetActive(false);
                    _ffButtonOff.SetActive(true);
                    _ffButtonOn.SetActive(false);

                    OutroAnimator.ResetTrigger("BtnRight_On");
                    OutroAnimator.ResetTrigger("BtnRight_Off");
                    OutroAnimator.SetTrigger("BtnRight_Off");
                }
                else
                {
                    // Unlike the play button, switching the fast-forward button on also shows its
                    // flash.
                    _ffButtonFlash.SetActive(true);
                    _ffButtonOff.SetActive(false);
                    _ffButtonOn.SetActive(true);

                    OutroAnimator.ResetTrigger("BtnRight_On");
                    OutroAnimator.ResetTrigger("BtnRight_Off");
                    OutroAnimator.SetTrigger("BtnRight_On");
                }
                
            }
        }

        /// <summary>
        /// Passes the icon's promise straight back, so callers can wait on the icon's own toggle.
        /// </summary>
        public IPromise ToggleReadOutLoudIcon(bool toggle)
        {
            return ReadOutLoudIcon.ToggleReadOutLoudIcon(toggle);
        }

        public void TurnOffAllHighlights()
        {
            foreach (TextController textController in _textControllers)
            {
                textController.TurnHighlightOff();
            }
        }

        /// <summary>
        /// Paired with the wall light and dark objects: ProjectorOnSequence uses the dark material
        /// and PlayProjectorOutro the light one.
        /// </summary>
        private void ChangeToDarkMaterials()
        {
            _eraserRenderer.material = _eraserDark;
        }

        private void ChangeToLightMaterials()
        {
            _eraserRenderer.material = _eraserLight;
        }
    }
}
