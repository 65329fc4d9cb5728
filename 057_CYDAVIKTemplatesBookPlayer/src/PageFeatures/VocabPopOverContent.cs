/*
 * A popup that scales open over a dimmed background, plays a clip and closes when the clip ends,
 * when the background is tapped or when the pointer is released over the handler. Holding the
 * pointer down keeps the popup open past the end of the clip, and releasing it cancels, which
 * closes the popup. Initialize wires the background and handler once. StartTask turns on pointer
 * checks and raycasts, and EndTask turns them off again after the close animation.
 */
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class VocabPopOverContent : PageFeature
    {
        /// <summary>
        /// The background fades to 0.6 alpha; both fades and both pop animations use _animTime,
        /// 0.32 seconds.
        /// </summary>
        private const float _dimmingAlpha = 0.6f;
        private const float _animTime = 0.32f;

        [SerializeField] private Image _popUpImageSlot;
        [SerializeField] private Image _popUp;
        [SerializeField] private Button _dimmingBackground;
        [SerializeField] private Image _cutout;
        [SerializeField] private Image _arrow;
        [SerializeField] private InteractableHandler _interactableHandler;

        [Header("Filled at Build Time")] 
        [SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceT<AudioClip> _audioClip;

        [Inject] private ITemplatesAudioService _audioService;
        
        private SoundPlayInstance _soundplayInstance;
        private bool _isHeldDown;

        public override UniTask Initialize()
        {
            _popUp.raycastTarget = false;
            // Starts at zero scale so that PopOpen grows it up to a scale of one.
            _popUp.transform.localScale = Vector3.zero;
            _dimmingBackground.interactable = false;
            _dimmingBackground.image.raycastTarget = false;
            _dimmingBackground.image.SetAlpha(0);
            // A background tap calls Cancel, and Cancel in turn runs EndTask, so the tap fully
            // closes the popup.
            _dimmingBackground.onClick.AddListener(() => { Cancel(); });

            // Pointer events are ignored until StartTask turns them on.
            _interactableHandler.CanCheckInteraction = false;
            // Pressing on the popup sets the flag that blocks closing when the clip ends; lifting
            // the pointer clears the flag and cancels.
            _interactableHandler.PointerDown += () => { _isHeldDown = true; };
            _interactableHandler.PointerUp += () => 
            { 
                _isHeldDown = false;
                Cancel();
            };
            
            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            base.StartTask();
            _interactableHandler.CanCheckInteraction = true;
            _popUp.raycastTarget = true;
            _dimmingBackground.image.raycastTarget = true;

            // The dimming fade is not awaited and runs alongside the open animation; only the pop
            // open is awaited, so the clip is requested after the popup is fully open.
            _dimmingBackground.image.DOFade(_dimmingAlpha, _animTime);
            await _popUp.PopOpen(Vector3.one, 1.1f, _animTime).AsyncWaitForCompletion();
            
             

            var soundInst = await _audioService.PlayAudio(_audioClip);
            _soundplayInstance = soundInst;
            
            // Background taps take effect only from here on, after the clip has been requested.
            _dimmingBackground.interactable = true;
            // If the clip ends while the pointer is held, the popup stays open until release; with
            // a null instance no listener is added, so only a tap or a release can close it.
            _soundplayInstance?.AddSoundCompleteListener(soundInstance =>
                                                         {
                                                             if(!_isHeldDown)
                                                                    EndTask(); 
                                                         });
        }

        public override void Pause()
        {
            _soundplayInstance?.Pause();
            base.Pause();
        }

        public override void Resume()
        {
            _soundplayInstance?.UnPause();
            base.Resume();
        }

        /// <summary>
        /// A background tap and a pointer release both come through here and then run the full
        /// close in EndTask.
        /// </summary>
        public override async UniTask Cancel()
        {
            base.Cancel();
            EndTask();
        }

        public override async UniTask EndTask()
        {
            _dimmingBackground.interactable = false;
            // The close animation is awaited before the clip is stopped, so the clip can keep
            // playing for up to 0.32 seconds while the popup shrinks.
            await _popUp.PopClose(1.1f, _animTime).AsyncWaitForCompletion();
            _soundplayInstance?.Stop();
            _interactableHandler.CanCheckInteraction = false;
            _popUp.raycastTarget = false;
            _isHeldDown = false;
            // The fade-out is not awaited, but the background stops taking raycasts at once.
            _dimmingBackground.image.DOFade(0, _animTime);
            _dimmingBackground.image.raycastTarget = false;
            base.EndTask();
        }
    }
}
