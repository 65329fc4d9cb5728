/*
 * Replaces how OverscanOrthographicCamera applies its computed size: the size is rescaled by the
 * scale object's Y scale and the camera is moved to follow the translation node. Awake validates
 * both references and caches the sibling component; Start then registers both override callbacks.
 * Because the sibling's own Awake already ran UpdateCameraSize, that first update uses the default
 * path, and the overrides only take effect on later calls.
 */
using CYDAVIK.CameraUtilities.Code.OverscanOrthographicCameraSystem;
using CYDAVIK.CameraUtilities.Exceptions;
using Cinemachine;
using UnityEngine;

namespace CYDAVIK.CameraUtilities
{
    [RequireComponent(typeof(OverscanOrthographicCamera))]
    public class MimicMayaCameraAnimationAddOn : MonoBehaviour
    {
        [SerializeField]
        private GameObject _scaleObject;
        [SerializeField]
        private Transform _sceneTranslationNode;
        /// <summary>
        /// Divisor for the scale object's Y scale: with a computed size of 540, a Y scale of 1440
        /// and this value at 720, the orthographic size becomes 540 * 2 = 1080.
        /// </summary>
        [SerializeField, Tooltip("This int is specific to the use of the camera follow lines of code and ensures that the overscan method uses the correct height for target resolution 2560 x 1440 reference.")]
        private int _overscanTarget = 720;

        private OverscanOrthographicCamera _overscanOrthographicCamera;
        private void Awake()
        {
            if (_scaleObject == null)
            {
                throw new MimicMayaCameraAnimationAddOnMissingScaledObjectException();
            }

            if (_sceneTranslationNode == null)
            {
                throw new MimicMayaCameraAnimationAddOnMissingSceneTranslationNodeException();
            }

            _overscanOrthographicCamera = GetComponent<OverscanOrthographicCamera>();
        }

        private void Start()
        {
            _overscanOrthographicCamera.RegisterVirtualCameraUpdateOverride(UpdateMayaScaledObjectForVirtualCamera);
            _overscanOrthographicCamera.RegisterRegularCameraUpdateOverride(UpdateMayaScaledObjectForRegularCamera);
        }

        /// <summary>
        /// Only called when the sibling's virtual camera is assigned; X and Y come from the
        /// translation node, while Z is taken from this add-on's own transform, which may not be
        /// the camera's.
        /// </summary>
        private void UpdateMayaScaledObjectForVirtualCamera(CinemachineVirtualCamera virtualCamera, float cameraSize)
        {
            //Calculate the Size of the camera we need for "Maya"-ish Background Scaling Objects.
            virtualCamera.m_Lens.OrthographicSize = cameraSize * (_scaleObject.transform.localScale.y / _overscanTarget);
            //ApplySceneTranslationNode Motion
            virtualCamera.transform.position = new Vector3
            (
                _sceneTranslationNode.position.x,
                _sceneTranslationNode.position.y,
                transform.position.z
            );
        }

        private void UpdateMayaScaledObjectForRegularCamera(Camera regularCamera, float cameraSize)
        {
            //Calculate the Size of the camera we need for "Maya"-ish Background Scaling Objects.
            regularCamera.orthographicSize = cameraSize * (_scaleObject.transform.localScale.y / _overscanTarget);
            //ApplySceneTranslationNode Motion
            regularCamera.transform.position = new Vector3
            (
                _sceneTranslationNode.position.x,
                _sceneTranslationNode.position.y,
                transform.position.z
            );
        }
    }
}
