/*
 * Shows a pointer image that fades in while shrinking to normal size, bobs up and down while
 * shown, and fades out while growing once turned off. ToggleEnabled sets the shared timer fields.
 * Update passes the elapsed time to ManualUpdate and then advances it each frame. ManualUpdate
 * derives alpha, scale and height from that time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    public class FloatingPointer : MonoBehaviour
    {
        [SerializeField]
        Image _image;
        [SerializeField]
        RectTransform _imageRect;

        const float _bounceHeight = 15;
        const float _bounceSpeedMultiplier = 6;
        const float _fadeTime = 0.35f;
        /// <summary>
        /// At the start of a fade the scale is 1 + 0.5 = 1.5, easing to 1 as alpha reaches 1.
        /// </summary>
        const float _additionalScaleSizeMultiplier = 0.5f;

        bool _toUpdate = false;
        float _currentTime = 0f;
        /// <summary>
        /// A negative value means show until turned off; a non-negative value is the elapsed time
        /// at which the fade-out ends.
        /// </summary>
        float _duration = 0f;

        public void Awake()
        {
            transform.localScale = Vector3.one;
            _image.SetAlpha(0);
        }

        public void Update()
        {
            if (_toUpdate)
            {
                ManualUpdate(_currentTime, _duration);
                _currentTime += Time.deltaTime;
                // The current frame is drawn before time advances, so the frame that passes the
                // limit hides the image instead of drawing past it.
                if (_duration >= 0 && _currentTime >= _duration)
                {
                    _toUpdate = false;
                    _image.SetAlpha(0);
                }
            }
        }

        public void ToggleEnabled(bool turnOn)
        {
            if (turnOn)
            {
                _toUpdate = true;
                _duration = -1;
                _currentTime = 0;
            }
            else
            {
                // Ends the run one fade length from now: turned off at 2 s gives 2.35 s, so the
                // fade-out runs from 2 s to 2.35 s.
                _duration = _currentTime + _fadeTime;
            }
        }

        public void ManualUpdate(float currentTime, float duration)
        {
            if (_image)
            {
                if (currentTime < _fadeTime)
                {
                    var alpha = currentTime / _fadeTime;
                    _image.SetAlpha(alpha);
                    alpha = (1 - alpha);
                    _imageRect.localScale = Vector3.one * (1 + _additionalScaleSizeMultiplier * alpha);
                }
                else if (_duration > 0 && currentTime > (duration - _fadeTime))
                {
                    // At 2.175 s with duration 2.35, alpha = 0.175 / 0.35 = 0.5 and scale = 1.25.
                    var alpha = (duration - currentTime) / _fadeTime;
                    _image.SetAlpha(alpha);
                    alpha = (1 - alpha);
                    _imageRect.localScale = Vector3.one * (1 + _additionalScaleSizeMultiplier * alpha);
                }
                else
                {
                    _imageRect.localScale = Vector3.one;
                    _image.SetAlpha(1);
                }

                // Shifts the sine into 0..1 and scales it to 0..15; at speed 6 a full bob takes
                // about 1.05 s.
                var yNewPos = (Mathf.Sin(currentTime * _bounceSpeedMultiplier) + 1) / 2 * _bounceHeight;
                _imageRect.anchoredPosition = new Vector2(0, yNewPos);
            }
        }
    }
}
