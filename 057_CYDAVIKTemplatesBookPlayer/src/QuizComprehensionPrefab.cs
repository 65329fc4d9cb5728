using CYDAVIK.TemplatesCommon.Services;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CYDAVIK.AudioService;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering.Universal;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// Modal yes/no question shown above every sibling canvas; one question may be pending at a
    /// time since the response fields are shared.
    /// </summary>
    public class QuizComprehensionPrefab : MonoBehaviour
    {
        private List<GraphicRaycaster> _toggledGraphicRaycasters = new();

        private ITemplatesAudioService _templatesAudioService;
        
        [SerializeField]
        private GameObject _container;
        [SerializeField]
        private Button _yesButton; 
        [SerializeField]
        private Button _noButton;
        [SerializeField]
        private AssetReferenceT<AudioClip> _yesAudioReference;
        [SerializeField]
        private AssetReferenceT<AudioClip> _noAudioReference;

        private bool _isWaitingForResponse;
        private bool _questionResponse;

        public void Initialize(ITemplatesAudioService audioService)
        {
            // Hide here restores an empty list, so its only effect is hiding the container.
            Hide();
            _templatesAudioService = audioService;
            _yesButton.image.raycastTarget = false;
            _noButton.image.raycastTarget = false;
            _yesButton.onClick.AddListener(()=>{SetComprehensionQuestionResponse(true);});
            _noButton.onClick.AddListener(()=>{SetComprehensionQuestionResponse(false);});
        }
        
        public async UniTask<bool> GetComprehensionQuestionResponse()
        {
            Show();
            _isWaitingForResponse = true;
            _templatesAudioService.PlayAudio(_yesAudioReference, MixerGroupNames.UI);
            // The no prompt and its wiggle start only when the yes wiggle completes, so the two
            // voice prompts play in turn.
            _yesButton.transform.Wiggle(1, 0, wiggleRotation: 4, onComplete: () =>
            {
                _templatesAudioService.PlayAudio(_noAudioReference, MixerGroupNames.UI);
                _noButton.transform.Wiggle(1, 1, wiggleRotation: 4);
            });
            // Buttons become clickable only after both prompts are queued, so a tap during
            // Initialize or before Show cannot answer.
            _yesButton.image.raycastTarget = true;
            _noButton.image.raycastTarget = true;
            // Polls once per frame until a button click clears the flag; if the overlay is
            // destroyed or never answered, this loop never ends.
            while (_isWaitingForResponse)
            {
                await UniTask.Yield();
            }
            return _questionResponse;
        }

        private void SetComprehensionQuestionResponse(bool response)
        {
            // Hide runs before the flag clears, so other screens take input again by the time the
            // awaiting caller resumes.
            Hide();
            _questionResponse = response;
            _isWaitingForResponse = false;
        }

        private void Show()
        {
            var camera = GetComponent<Canvas>().worldCamera;
            // Update the camera stack such that this prefab's camera is the last to render.
            MoveCameraToEndOfStack(camera);
            // Toggle all graphic raycasters that aren't on this prefab that are enabled
            _toggledGraphicRaycasters = transform.parent.GetComponentsInChildren<GraphicRaycaster>()
                .Where(x => x.gameObject != gameObject && x.enabled).ToList();
            foreach (var graphicRaycaster in _toggledGraphicRaycasters)
            {
                graphicRaycaster.enabled = false;
            }
            _container.SetActive(true);
        }

        private void Hide()
        {
            foreach (var graphicRaycaster in _toggledGraphicRaycasters)
            {
                graphicRaycaster.enabled = true;
            }
            _container.SetActive(false);
        }

        private void MoveCameraToEndOfStack(Camera moveCamera)
        {
            // Basically this whole function gets the camera that's the base camera, then:
            // Checks if our camera is already last. If it isn't, we move it there.
            // We assume the base camera won't be our camera.
            foreach (var camera in FindObjectsOfType<Camera>())
            {
                // Find the base camera
                var cameraData = camera.GetUniversalAdditionalCameraData();
                // Overlay cameras are skipped; only a base camera owns a stack.
                if (cameraData.renderType != CameraRenderType.Base) continue;
                // If our camera isn't in the stack, stop and leave it alone.
                if (!cameraData.cameraStack.Contains(moveCamera)) break;
                // Move our camera to the end
                cameraData.cameraStack.Remove(moveCamera);
                cameraData.cameraStack.Add(moveCamera);
                // Stops after the first base camera that holds ours, so it is moved once.
                return; 
            }
        }
    }
}
