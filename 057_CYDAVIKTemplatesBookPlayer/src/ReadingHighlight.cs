/*
 * Holds one highlight image tagged with a time stamp, hidden by Initialize and shown or hidden
 * with awaitable alpha tweens. Every change goes through the lazily cached Image property, so it
 * works before any other setup.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    public class ReadingHighlight: MonoBehaviour
    {
        private Image _image;
        
        [SerializeField]
        private double _timeStamp;

        private const float _fadeTime = .55f;

        public Image Image
        {
            get
            {
                if (_image == null)
                {
                    // Fetched once from the same GameObject on first use and cached.
                    _image = GetComponent<Image>();
                }
                return _image;
            }
        }

        public double TimeStamp
        {
            get
            {
                return _timeStamp;
            }
        }

        public void Initialize()
        {
            SetAlpha(0);
        }

        public void SetTimestamp(float timeStamp)
        {
            _timeStamp = timeStamp;
        }

        /// <summary>
        /// Turn highlight on
        /// </summary>
        public async UniTask FadeOn()
        {
            // Completes when the 0.55 s DOTween fade to full opacity ends, so callers can await
            // full visibility.
            await Image.DOFade(1, _fadeTime).AsyncWaitForCompletion();
        }

        /// <summary>
        /// Turn highlight off
        /// </summary>
        public async UniTask FadeOff()
        {
            await Image.DOFade(0, _fadeTime).AsyncWaitForCompletion();
        }

        public void SetColor(Color newColor)
        {
            Image.color = newColor;
        }

        /// <summary>
        /// Alpha is an int, so only whole values such as 0 (hidden) or 1 (opaque) fit; RGB is kept
        /// from the current color.
        /// </summary>
        public void SetAlpha(int newAlpha)
        {
            SetColor(new Color(Image.color.r, Image.color.g, Image.color.b, newAlpha));
        }
    }
}
