/*
 * Holds one 3D blurt, spawned as a child by the injected factory. CreateBlurt3D replaces any
 * current blurt, records the text data and the click-audio flag, resets the new blurt's transform,
 * moves it to a camera layer and then shows the anchor. PlayAudioClip and pointer presses play the
 * text's audio while the blurt animates. Clear hides the anchor and destroys the blurt. Injection
 * must happen before CreateBlurt3D.
 */
using System;
using System.Threading.Tasks;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.CameraUtilities.API.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CYDAVIK.WordLayouts.BlurtComponents.Anchors
{
    public class TextBlurtAnchor : MonoBehaviour, IBlurtAnchor, IPointerDownHandler
    {
        /// <summary>
        /// Null until the first CreateBlurt3D call and again after Clear.
        /// </summary>
        public Blurt3d InstancedBlurt { get; private set; }
        public BlurtTextData BlurtTextData { get; private set; }

        private IBlurtFactory _blurtFactory;
        private ITemplatesAudioService _templatesAudioService;
        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider;

        /// <summary>
        /// False until CreateBlurt3D sets it, so a fresh anchor plays nothing on click or request;
        /// Clear does not reset it.
        /// </summary>
        private bool _playAudioOnClick;
        
        private static readonly float DefaultBlurtSize = 3000f;

        /// <summary>
        /// Zenject calls this; until then the fields are null and CreateBlurt3D would throw.
        /// </summary>
        [Inject]
        private void SetDependencies(
            IBlurtFactory blurtFactory,
            ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider,
            ITemplatesAudioService templatesAudioService)
        {
            _blurtFactory = blurtFactory;
            _templatesAudioService = templatesAudioService;
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
        }

        public async UniTask CreateBlurt3D(BlurtTextData blurtTextData, 
            BlurtType3d blurtType = BlurtType3d.NormalBlurt, 
            bool playAudioOnClick = true, 
            float blurtSizeMultiplier = 1f)
        {
            if (InstancedBlurt != null)
            {
                InstancedBlurt.gameObject.SetActive(false);
                // DestroyImmediate removes the old blurt now rather than at frame end, so only the
                // new blurt sits under this transform.
                DestroyImmediate(InstancedBlurt.gameObject);
            }

            _playAudioOnClick = playAudioOnClick;
            BlurtTextData = blurtTextData;
            // The size multiplier travels only through Scale here, e.g. 1.5 gives (1.5, 1.5, 1.5);
            // the root transform is reset to unit scale below.
            BlurtData3D blurtData = new BlurtData3D(blurtType)
            {
                PhonemeType = PhonemeSettings.GetPhonemeTypeFromText(blurtTextData.Text),
                Scale = Vector3.one * blurtSizeMultiplier
            };

            Blurt3d newBlurt = await _blurtFactory.CreateBlurt3d(transform, blurtData);

            InstancedBlurt = newBlurt;
            // Puts the new blurt at the anchor's origin with no rotation, whatever the factory
            // left.
            InstancedBlurt.gameObject.transform.localPosition = Vector3.zero;
            InstancedBlurt.gameObject.transform.localRotation = Quaternion.identity;
            InstancedBlurt.gameObject.transform.localScale = Vector3.one;
            _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective",
                InstancedBlurt.gameObject);
            
            // The anchor becomes visible only once the blurt exists; Clear hides it again.
            gameObject.SetActive(true);
        }

        public void Clear()
        {
            gameObject.SetActive(false);
            
            if (InstancedBlurt != null)
            {
                // Destroy is deferred to frame end, but the reference is dropped at once so later
                // calls see no blurt.
                Destroy(InstancedBlurt.gameObject);
                InstancedBlurt = null;
            }

            BlurtTextData = new BlurtTextData();
        }

        /// <summary>
        /// Returns early when click audio is off or the key is null or whitespace. Otherwise it
        /// starts the animation without waiting, so the task ends when the audio finishes, not the
        /// animation.
        /// </summary>
        public async UniTask PlayAudioClip(BlurtAction blurtAction)
        {
            if (!_playAudioOnClick)
                return;

            if (string.IsNullOrWhiteSpace(BlurtTextData.AudioAddressableKey))
                return;
            
            //speaking animation is automatically happening from the blurt,
            //so don't need the await operator on this, but do need some sort of call to "forget".
            InstancedBlurt.PlayAnimation(blurtAction, PhonemeType.Other).Forget();
            SoundPlayInstance soundPlayInstance =
                await _templatesAudioService.PlayAudio(BlurtTextData.AudioAddressableKey).ConfigureAwait(true);
            
            await _templatesAudioService.WaitUntilAudioIsDone(soundPlayInstance);
        }

        public IDragItem GetDragComponent()
        {
            // Searches this GameObject only; returns null when no IDragItem component is attached.
            return GetComponent<IDragItem>();
        }

        /// <summary>
        /// Called by the event system on press; it always plays the FeedbackGroup action.
        /// </summary>
        async void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (!_playAudioOnClick)
                return;

            await PlayAudioClip(BlurtAction.FeedbackGroup);
        }
    }
}
