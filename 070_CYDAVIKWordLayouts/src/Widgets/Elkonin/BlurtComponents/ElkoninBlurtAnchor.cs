/*
 * Hosts one 3D blurt spawned by an injected factory, preloads its phoneme clip and reacts to
 * presses. It shakes when locked and bounces while playing audio when allowed. Interactable and
 * IsLocked together decide whether the attached drag item can move, and IsInputCorrect and
 * IsCorrectSubstitution together pick the blurt's visual state. Zenject injection must come before
 * CreateBlurt3D, and the state setters need the blurt it creates. Clear hides the anchor and frees
 * the blurt so it can be rebuilt.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.WordLayouts.BlurtComponents;
using CYDAVIK.WordLayouts.BlurtComponents.Anchors;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin.BlurtComponents
{
    public class ElkoninBlurtAnchor : MonoBehaviour, IPointerDownHandler, IBlurtAnchor
    {
        public Blurt3d InstancedBlurt { get; private set; }
        /// <summary>
        /// Exposes the same object as BlurtElkoninData to satisfy IBlurtAnchor.
        /// </summary>
        public BlurtTextData BlurtTextData => BlurtElkoninData;
        public BlurtElkoninData BlurtElkoninData { get; private set; }
        /// <summary>
        /// Loaded in CreateBlurt3D; PlayAudioClip plays through the audio service by key rather
        /// than this clip.
        /// </summary>
        public AudioClip PhonemeAudioClip { get; private set; }

        [HideInInspector] public int StartPositionIndex = -1;

        private static readonly float DefaultBlurtSize = 5000;

        private IBlurtFactory _blurtFactory;
        private ITemplatesAudioService _templatesAudioService;
        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider;
        private AddressableLoader _addressableLoader;
        private IDragAndDropService _dragAndDropService;

        private bool _playAudioOnClick;
        private bool _interactable;
        private bool _isCorrectSubstitution;
        private bool _isInputCorrect;
        private bool _isLocked;

        /// <summary>
        /// The setter calls UpdateBlurtState, which uses InstancedBlurt, so it must only be set
        /// after CreateBlurt3D.
        /// </summary>
        public bool IsCorrectSubstitution
        {
            get => _isCorrectSubstitution;
            set
            {
                _isCorrectSubstitution = value;
                UpdateBlurtState();
            }
        }

        /// <summary>
        /// Dragging is enabled only when Interactable is true and this is false; either setter
        /// recomputes the same rule, so the order they are set in does not matter.
        /// </summary>
        public bool IsLocked
        {
            get => _isLocked;
            set
            {
                _isLocked = value;
                ToggleDraggableInteractivity(Interactable && !_isLocked);
            }
        }

        public bool IsInputCorrect
        {
            get => _isInputCorrect;
            set
            {
                _isInputCorrect = value;
                UpdateBlurtState();
            }
        }
        
        public bool Interactable
        {
            get => _interactable;
            set
            {
                _interactable = value;
                ToggleDraggableInteractivity(!IsLocked && _interactable);
            }
        }
        
        [Inject]
        private void SetDependencies(IBlurtFactory blurtFactory, ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider, ITemplatesAudioService templatesAudioService, AddressableLoader addressableLoader)
        {
            _blurtFactory = blurtFactory;
            _templatesAudioService = templatesAudioService;
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
            _addressableLoader = addressableLoader;
        }

        /// <summary>
        /// Looks on this GameObject only; it may return null, which ToggleDraggableInteractivity
        /// tolerates.
        /// </summary>
        public IDragItem GetDragComponent()
        {
            return GetComponent<IDragItem>();

        }
        
        /// <summary>
        /// The data must be a BlurtElkoninData, or the cast below throws.
        /// </summary>
        public async UniTask CreateBlurt3D(BlurtTextData blurtTextData, BlurtType3d blurtType = BlurtType3d.Whiteboard, bool playAudioOnClick = true, float blurtSizeMultiplier = 1f)
        {

            // The old blurt is deactivated before DestroyImmediate so it stops showing at once.
            if (InstancedBlurt != null)
            {
                InstancedBlurt.gameObject.SetActive(false);
                DestroyImmediate(InstancedBlurt.gameObject);
            }

            _playAudioOnClick = playAudioOnClick;

            BlurtElkoninData = (BlurtElkoninData)blurtTextData;

            var params3d = new BlurtData3D(blurtType)
            {
                PhonemeType = blurtTextData.PhonemeMouthShapeMouthShape.PhonemeType,
                Scale = Vector3.one * blurtSizeMultiplier
            };

            var blurt3d = await _blurtFactory.CreateBlurt3d(transform, params3d);
            InstancedBlurt = blurt3d;

            // Once created, the blurt's local transform is reset to zero position, identity
            // rotation and unit scale.
            InstancedBlurt.gameObject.transform.localPosition = Vector3.zero;
            InstancedBlurt.gameObject.transform.localRotation = Quaternion.identity;
            InstancedBlurt.gameObject.transform.localScale = Vector3.one;


            _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity2DOrthographic", InstancedBlurt.gameObject);

            // Reactivates the anchor, since Clear deactivates it.
            gameObject.SetActive(true);

            var phonemeClip = await _addressableLoader.LoadAssetAsync<AudioClip>((blurtTextData.AudioAddressableKey));
            PhonemeAudioClip = phonemeClip;

            // Each build starts non-interactable. IsLocked then comes from the data, so dragging
            // stays off until a caller sets Interactable to true.
            Interactable = false;

            IsLocked = BlurtElkoninData.IsLocked;
        }

        /// <summary>
        /// Destroy takes effect at frame end. The data is replaced with an empty instance rather
        /// than null, but the four state flags keep their values.
        /// </summary>
        public void Clear()
        {
            gameObject.SetActive(false);

            if (InstancedBlurt != null)
            {
                Destroy(InstancedBlurt.gameObject);
                InstancedBlurt = null;
            }

            BlurtElkoninData = new BlurtElkoninData();
        }

        /// <summary>
        /// Also honours the play-on-click flag, so direct calls stay silent when it is off. The
        /// animation is fired and not awaited, while the audio is awaited to its end.
        /// </summary>
        public async UniTask PlayAudioClip(BlurtAction blurtAction)
        {
            if (!_playAudioOnClick)
                return;

            if (string.IsNullOrWhiteSpace(BlurtTextData.AudioAddressableKey))
                return;

            //play the animation and the audio at the same time and wait for the audio to finish
            InstancedBlurt.PlayAnimation(blurtAction, Reading.PhonemeService.PhonemeType.Other).Forget();
            var playInstance = await _templatesAudioService.PlayAudio(BlurtTextData.AudioAddressableKey).ConfigureAwait(true);

            await _templatesAudioService.WaitUntilAudioIsDone(playInstance);          
        }

        /// <summary>
        /// Input-correct takes priority over substitution: if both are true, the state is
        /// WrongFeedbackCorrect.
        /// </summary>
        private void UpdateBlurtState()
        {
            if (_isInputCorrect)
            {
                InstancedBlurt.SetState(BlurtState.WrongFeedbackCorrect);

            }
            else if (_isCorrectSubstitution)
            {
                InstancedBlurt.SetState(BlurtState.WrongFeedbackPossibleSubstitutionCorrect);

            }
            else
            {
                InstancedBlurt.SetState(BlurtState.Normal);

            }
        }
        /// <summary>
        /// Checks run in order: not interactable means nothing happens, locked means a shake with
        /// no audio, otherwise audio plays if the flag allows it.
        /// </summary>
        async void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (!Interactable)
            {
                return;
            }
            
            if (IsLocked)
            {
                await InstancedBlurt.PlayAnimation(BlurtAction.Shake, Reading.PhonemeService.PhonemeType.Other);
                return;
            }
            
            if (!_playAudioOnClick)
            {
                return;
            }
            
            await PlayAudioClip(BlurtAction.Bounce);
        }

        private void ToggleDraggableInteractivity(bool active)
        {
            var dragComponent = GetDragComponent();
            if (dragComponent != null)
            {
                dragComponent.Interactable = active;
            }
        }
    }
}
