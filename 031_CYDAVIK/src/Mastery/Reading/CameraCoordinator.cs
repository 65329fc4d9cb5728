/*
 * Checks a set of secondary cameras against a main camera and keeps their field of view in step
 * with it. When enabled, it first warns about child cameras that are neither the main camera nor
 * in the list. It then warns about each listed camera whose field of view, position or rotation
 * differs from the main camera's. After that, while the sync flag is set, each frame copies only
 * the main camera's field of view onto every listed camera. Position and rotation are reported but
 * never copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading
{
    /// <summary>
    /// Keeps track of multiple cameras to make sure that values are properly matched.
    /// </summary>
    public class CameraCoordinator : MonoBehaviour
    {
        [SerializeField, Tooltip("Primary camera.")]
        private Camera _mainCamera;

        [SerializeField, Tooltip("Whether synchronized cameras will have certain values matched to main camera during update.")]
        private bool _synchronizeCameras = true;
        [SerializeField, Tooltip("Cameras that will be checked against and potentially synchronized with main camera.")]
        private List<Camera> _synchronizedCameraList = new List<Camera>();

        /// <summary>
        /// Cached field of view of the main camera, refreshed at the start of both SyncCameras and
        /// CheckCameras before it is copied or compared.
        /// </summary>
        private float _mainCamFov;

        private void Update()
        {
            if (_synchronizeCameras)
            {
                SyncCameras();
            }
        }


        private void OnEnable()
        {
            LookForUnlinkedCameras();
            // Runs after the child scan, so unlisted cameras are reported before mismatches among
            // listed ones; both steps only log and change nothing.
            CheckCameras();
        }


        /// <summary>
        /// Synchronizes cameras to have values of main camera.
        /// </summary>
        private void SyncCameras()
        {
            _mainCamFov = _mainCamera.fieldOfView;

            foreach (Camera cam in _synchronizedCameraList)
            {
                cam.fieldOfView = _mainCamFov;
            }
        }

        /// <summary>
        /// Checks all cameras to ensure that properties are being synchronized.
        /// </summary>
        private void CheckCameras()
        {
            _mainCamFov = _mainCamera.fieldOfView;

            foreach (Camera cam in _synchronizedCameraList)
            {
                // Field of view counts as matching within 0.001 degrees, e.g. 60 against 60.0005
                // passes while 60 against 60.01 logs a warning.
                if (Math.Abs(cam.fieldOfView - _mainCamFov) > 0.001f)
                {
                    Debug.LogWarningFormat(gameObject, "Field of view on <color=white>{0}</color> does not match that of main camera <color=white>{1}</color>.", cam.name, _mainCamera.name);
                }

                if(cam.transform.position != _mainCamera.transform.position)
                {
                    Debug.LogWarningFormat(gameObject, "Position of <color=white>{0}</color> does not match that of main camera <color=white>{1}</color>.", cam.name, _mainCamera.name);
                }

                if (cam.transform.rotation != _mainCamera.transform.rotation)
                {
                    Debug.LogWarningFormat(gameObject, "Rotation of <color=white>{0}</color> does not match that of main camera <color=white>{1}</color>.", cam.name, _mainCamera.name);
                }
            }
        }

        private void LookForUnlinkedCameras()
        {
            //Look at cameras in children, verify they're linked to the camera
            foreach (Camera cam in GetComponentsInChildren<Camera>().ToList())
            {
                // The main camera is excluded so it is not reported when it sits among the
                // children.
                if(!_synchronizedCameraList.Contains(cam) && cam != _mainCamera)
                {
                    Debug.LogWarningFormat(gameObject, "Camera found that is not synchronized <color=white>{0}</color>", cam.name);

                }
            }
        }
    }
}
