using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace CYDAVIK.VideoPlayerService
{
    /// <summary>
    /// Helps with finding/set up the proper references for the Base Camera
    /// </summary>
    internal class BaseCameraHelper
    {
        #region Private variables
        // the base camera used
        private Camera _baseCamera;
        // the camera stack on the base csmera
        private List<Camera> _cameraStack;
        #endregion // Private variables

        /// <summary>
        /// Creates a reference to the base camera + its camera stack
        /// </summary>
        public BaseCameraHelper()
        {
            // Order matters: GetCameraStack reads _baseCamera, so the base camera must be found
            // first.
            FindBaseCamera();
            GetCameraStack();
        }

        #region Public methods
        /// <summary>
        /// Adds a camera to the base cameras camera stack
        /// </summary>
        /// <param name="camera">Camera that will be added</param>
        public void AddCameraToCameraStack(Camera camera)
        {
            // The Contains check keeps a camera from appearing twice in the stack when several
            // players add the same one.
            if(!_cameraStack.Contains(camera))
            {
                _cameraStack.Add(camera);
            }
        }

        /// <summary>
        /// Removes a camera from the base cameras camera stack
        /// </summary>
        /// <param name="camera">Camera that will be removed</param>
        public void RemoveCameraFromCameraStack(Camera camera)
        {
            // Removing a camera that is not in the stack is a no-op, so calling this twice is
            // harmless.
            if(_cameraStack.Contains(camera))
            {
                _cameraStack.Remove(camera);
            }
        }

        #endregion // Public methods

        #region Private methods
        /// <summary>
        /// Finds all cameras and sets up the base camera
        /// </summary>
        private void FindBaseCamera()
        {
            // Scans every loaded camera once; the cost grows with the number of cameras in the
            // scene.
            var allCameras = new List<Camera>(Object.FindObjectsOfType<Camera>());
            foreach(Camera camera in allCameras)
            {
                // The first camera found with the Base render type wins; if several exist, which
                // one is used follows the order FindObjectsOfType returns.
                if(camera.GetUniversalAdditionalCameraData().renderType == CameraRenderType.Base)
                {
                    _baseCamera = camera;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets up the camera stack on the camera
        /// </summary>
        private void GetCameraStack()
        {
            // If no Base camera was found, _baseCamera is still null here and this call fails.
            var baseCameraData = _baseCamera.GetUniversalAdditionalCameraData();
            // This keeps the list URP owns for the camera, so adding to or removing from
            // _cameraStack changes the real render stack directly.
            _cameraStack = baseCameraData.cameraStack;
        }

        #endregion // Private methods
    }
}
