using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// The book's small UI animations: alpha set, pop open / close and wiggle, each a tween the
    /// caller can await with AsyncWaitForCompletion.
    /// </summary>
    public static class UIAnimationExtensions
    {
        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            var color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }

        /// <summary>
        /// Grows from nothing past endingScale (its current scale when none is given) by
        /// scaleFactor over the first half, then settles on endingScale.
        /// </summary>
        public static Tween PopOpen(this Component component, Vector3? endingScale = null, float scaleFactor = 1.2f, float duration = 0.32f)
        {
            var transform = component.transform;
            var scale = endingScale ?? transform.localScale;
            transform.localScale = Vector3.zero;
            return DOTween.Sequence()
                .Append(transform.DOScale(scale * scaleFactor, duration / 2))
                .Append(transform.DOScale(scale, duration / 2));
        }

        /// <summary>
        /// Grows by scaleFactor over the first half, then shrinks to nothing.
        /// </summary>
        public static Tween PopClose(this Component component, float scaleFactor = 1.2f, float duration = 0.32f)
        {
            var transform = component.transform;
            return DOTween.Sequence()
                .Append(transform.DOScale(transform.localScale * scaleFactor, duration / 2))
                .Append(transform.DOScale(Vector3.zero, duration / 2));
        }

        /// <summary>
        /// After the delay, rocks wiggleRotation degrees either way and back to rest within the
        /// duration.
        /// </summary>
        public static Tween Wiggle(this Transform transform, float duration, float delay, float wiggleRotation = 10f, Action onComplete = null)
        {
            var rest = transform.localEulerAngles;
            var step = duration / 4;
            return DOTween.Sequence()
                .AppendInterval(delay)
                .Append(transform.DOLocalRotate(rest + new Vector3(0, 0, wiggleRotation), step))
                .Append(transform.DOLocalRotate(rest - new Vector3(0, 0, wiggleRotation), step * 2))
                .Append(transform.DOLocalRotate(rest, step))
                .OnComplete(() => onComplete?.Invoke());
        }
    }
}
