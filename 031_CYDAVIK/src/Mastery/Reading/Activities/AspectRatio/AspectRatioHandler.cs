/*
 * Sets the camera's field of view from the screen's aspect ratio, once, during Awake. At 16:9 or
 * wider it uses the wide value; below that it blends linearly toward the narrow value, which is
 * reached at 4:3. Outside the editor the component then disables itself.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Activities.AspectRatio
{
    [ExecuteInEditMode]
    public class AspectRatioHandler : MonoBehaviour
    {
        [SerializeField]
        protected Camera _camera;
        [SerializeField]
        private float _wideFieldOfView = 14.5f;
        [SerializeField]
        private float _narrowFieldOfView = 19f;

        private float _width;
        private float _height;

        private void Awake()
        {
            UpdateScreen();
            // ExecuteInEditMode makes Awake run in the editor as well, and there the component
            // stays enabled.
            if (!Application.isEditor)
            {
                enabled = false;
            }
        }

        private void UpdateScreen()
        {
            if (_camera != null)
            {
                _width = Screen.width;
                _height = Screen.height;

                float aspectRatio = _width / _height;
                float wideAspectRatio = 16f / 9f; //1.7777f
                float narrowAspectRatio = 4f / 3f; //1.3333f
                // Both ratios are rounded to hundredths before they are compared, so 1920x1080
                // (1.7778, rounded to 178) counts as wide and gets the wide value, 14.5 by
                // default.
                if (Mathf.Round(aspectRatio * 100f) >= Mathf.Round(wideAspectRatio * 100f))
                {
                    _camera.fieldOfView = _wideFieldOfView;
                }
                else
                {
                    float screenAspectDifference = wideAspectRatio - narrowAspectRatio;
                    // t is 0 at 4:3 and 1 at 16:9, and it is clamped, so screens narrower than 4:3
                    // keep the narrow value. For 16:10 with the default values, t = (1.6 - 1.3333)
                    // / 0.4444 = 0.6, which gives 19 - 0.6 * 4.5 = 16.3.
                    float t = Mathf.Clamp((aspectRatio - narrowAspectRatio) / screenAspectDifference, 0f, 1f);
                    float fieldOfViewDifference = _narrowFieldOfView - _wideFieldOfView;
                    float interpolatedFieldOfView = _narrowFieldOfView - t * fieldOfViewDifference;
                    _camera.fieldOfView = interpolatedFieldOfView;
                }
            }
            else
            {
                Debug.LogWarning("No camera assigned to AspectRatioHandler on " + transform.name);
            }
        }
    }
}
