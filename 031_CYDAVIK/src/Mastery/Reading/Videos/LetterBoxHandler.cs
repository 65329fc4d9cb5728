/*
 * Makes a canvas sized to a video's reference resolution fit the screen along its tighter axis.
 * The dimension overload sets that resolution first, and Awake can run the update at start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.Reading.Videos
{
    [RequireComponent(typeof(CanvasScaler))]
    public class LetterBoxHandler : MonoBehaviour
    {
        [SerializeField] private bool _setLetterBoxOnAwake;

        protected virtual void Awake()
        {
            if (_setLetterBoxOnAwake)
            {
                UpdateLetterBox();
            }
        }

        public void UpdateLetterBox(Vector2 videoTextureDimensions)
        {
            GetComponent<CanvasScaler>().referenceResolution = videoTextureDimensions;
            UpdateLetterBox();
        }

        public void UpdateLetterBox()
        {
            CanvasScaler canvasScaler = GetComponent<CanvasScaler>();

            float screenAspectRatio = (float)Screen.width / Screen.height;
            float videoAspectRatio = canvasScaler.referenceResolution.x / canvasScaler.referenceResolution.y;

            // Matches height when the screen is at least as wide as the video, otherwise width;
            // e.g. 16:9 screen versus 4:3 video gives 1.
            canvasScaler.matchWidthOrHeight = screenAspectRatio >= videoAspectRatio ? 1 : 0;

            Canvas.ForceUpdateCanvases();
        }
    }
}
