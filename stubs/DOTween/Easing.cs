// Stand-in for DOTween's ease functions: maps linear time 0..1 to eased progress for the eases the app names.
using System;

namespace DG.Tweening
{
    internal static class Easing
    {
        private const float BackOvershoot = 1.70158f;

        /// <summary>The tween's ease at linear time t; a curve set with SetEase is read over its own time span.</summary>
        internal static float Evaluate(Tween tween, float t)
        {
            UnityEngine.AnimationCurve curve = tween.easeCurve;
            if (curve == null || curve.length == 0)
            {
                return Evaluate(tween.ease, t);
            }
            return curve.Evaluate(t * curve[curve.length - 1].time);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                // Flash is plain linear in this stub, unlike DOTween, where it makes the tween
                // flash back and forth.
                case Ease.Flash:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.Unset:
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutCubic:
                    return 1f - Pow(1f - t, 3);
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - 4f * Pow(1f - t, 3);
                case Ease.OutQuart:
                    return 1f - Pow(1f - t, 4);
                case Ease.InQuint:
                    return Pow(t, 5);
                case Ease.OutQuint:
                    return 1f - Pow(1f - t, 5);
                case Ease.InOutSine:
                    return (float)(0.5 - 0.5 * Math.Cos(Math.PI * t));
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : 1f - (float)Math.Pow(2, -20 * t + 10) / 2f;
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1f - (1f - t) * (1f - t));
                case Ease.InBack:
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                case Ease.OutBack:
                    return 1f - Evaluate(Ease.InBack, 1f - t);
                case Ease.InOutBack:
                    return t < 0.5f ? Evaluate(Ease.InBack, 2f * t) / 2f : 0.5f + Evaluate(Ease.OutBack, 2f * t - 1f) / 2f;
                case Ease.OutBounce:
                    return Bounce(t);
                default:
                    return t;
            }
        }

        private static float Pow(float value, int power)
        {
            return (float)Math.Pow(value, power);
        }

        private static float Bounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return n * t * t;
            }
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
