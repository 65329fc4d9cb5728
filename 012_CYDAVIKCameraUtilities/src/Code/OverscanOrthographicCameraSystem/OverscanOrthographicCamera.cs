using System;
using Cinemachine;
using UnityEngine;

namespace CYDAVIK.CameraUtilities.Code.OverscanOrthographicCameraSystem
{
    /// <summary>
    /// Runs in edit mode too, so Awake sizes the cameras in the editor as well.
    /// </summary>
    [ExecuteInEditMode]
    public class OverscanOrthographicCamera : MonoBehaviour
    {
        /// <summary>
        /// The safe area always stays fully visible. Its Y must be non-zero, or the aspect ratio
        /// becomes infinite or NaN.
        /// </summary>
        [SerializeField]
        private Vector2 _safeAreaResolution = new Vector2(1920, 1080);
        [SerializeField]
        private CinemachineVirtualCamera _virtualCamera;

        /// <summary>
        /// The inspector range is narrower than the clamp applied in code.
        /// </summary>
        [Range(.01f, 20.0f)]
        [SerializeField]
        private float _cameraZoom = 1.0f;
    
        //This optional camera is for systems that don't use cinemachine and provides a way to work with a secondary non virtual camera
        [SerializeField] 
        private Camera _camera;

        private float _safeAreaAspectRatio;
        private Vector2 _screenDimensions;
        private float _screenAspectRatio;
        private float _multiplier;
        private float _cameraSize;

        /// <summary>
        /// Supply a Camera Zoom value that will be used on cameraSize calculation. 
        /// </summary>
        public float CameraZoom
        {
            get => _cameraZoom;
            // Removes the previous zoom from the current size before applying the new one. The
            // cameras receive the new size when UpdateCameraSize runs.
            set
            {
                var baseCameraSize = _cameraSize * Mathf.Clamp(_cameraZoom, 0.001f, 2000f);
                _cameraZoom = value;
                _cameraSize = CalculateCameraZoomedSize(baseCameraSize, _cameraZoom);
            }
        }

        private Action<CinemachineVirtualCamera, float> _virtualCameraUpdateOverrideAction;

        private Action<Camera, float> _regularCameraUpdateOverrideAction;

        private void Awake()
        {
            UpdateCameraSize();
        }
        
        /// <summary>
        /// Use this in order to override how the virtual camera is updated
        /// </summary>
        /// <param name="overrideAction">Takes a CinemachineVirtualCamera and a float for the camera size</param>
        public void RegisterVirtualCameraUpdateOverride(Action<CinemachineVirtualCamera, float> overrideAction)
        {
            _virtualCameraUpdateOverrideAction = overrideAction;
        }
        
        /// <summary>
        /// Use this in order to override how the non-virtual camera is updated
        /// </summary>
        /// <param name="overrideAction">Takes a Camera and a float for the camera size</param>
        public void RegisterRegularCameraUpdateOverride(Action<Camera, float> overrideAction)
        {
            _regularCameraUpdateOverrideAction = overrideAction;
        }

        /// <summary>
        /// Screen size is read on every call, so this must be called again after a resolution or
        /// orientation change.
        /// </summary>
        public void UpdateCameraSize()
        {
            //Calculate the aspect ratio of the safe area
            _safeAreaAspectRatio = _safeAreaResolution.x / _safeAreaResolution.y;

            //Get the dimensions of the screen
            _screenDimensions = new Vector2(Screen.width, Screen.height);
            // Screen height is assumed non-zero here.
            _screenAspectRatio = _screenDimensions.x / _screenDimensions.y;

            //Calculate the safe area multiplier
            _multiplier = _safeAreaAspectRatio / _screenAspectRatio;

            //Set camera size depending on if we need to scale the height to make the Camera orthogonal width (or vice versa)
            if (_screenAspectRatio < _safeAreaAspectRatio)
            {
                // The screen is narrower than the safe area, so height grows to keep the safe
                // width visible. Example: a 1920x1080 safe area on a 4:3 screen gives multiplier
                // 1.333 and size 720.
                _cameraSize = _safeAreaResolution.y / 2 * _multiplier;
            }
            else
            {
                // The screen is as wide or wider, so the safe height bounds the view. For a 1080
                // height this gives size 540.
                _cameraSize = _safeAreaResolution.y / 2;
            }

            _cameraSize = CalculateCameraZoomedSize(_cameraSize, _cameraZoom);

            // Each camera uses its override if one is registered, otherwise it receives the plain
            // size. Either camera may be absent.
            if (_virtualCamera)
            {
                if (_virtualCameraUpdateOverrideAction != null)
                {
                    _virtualCameraUpdateOverrideAction.Invoke(_virtualCamera, _cameraSize);
                }
                else
                {
                    _virtualCamera.m_Lens.OrthographicSize = _cameraSize;
                }
            }

            if (_camera)
            {
                if (_regularCameraUpdateOverrideAction != null)
                {
                    _regularCameraUpdateOverrideAction.Invoke(_camera, _cameraSize);
                }
                else
                {
                    _camera.orthographicSize = _cameraSize;
                }
            }
        }
        
        /// <summary>
        /// The clamp prevents division by zero. Zoom 2 halves the size, and zoom 0.5 doubles it.
        /// </summary>
        private float CalculateCameraZoomedSize(float cameraSize, float cameraZoom)
        {
            //Value 0.001f, 2000f are the min and max camera zoom clamp values
            //Min value can go lower if see fit
            var clampedCameraZoom = Mathf.Clamp(cameraZoom, 0.001f, 2000f);

            return cameraSize * (1f / clampedCameraZoom);
        }

        /// <summary>
        /// Reports the last computed size in world units. Before the first update it returns zero.
        /// </summary>
        public Vector2 GetViewportSize()
        {
            float cameraHeight = _cameraSize * 2;
            return new Vector2(cameraHeight * _screenAspectRatio, cameraHeight);
        }
    }
}
