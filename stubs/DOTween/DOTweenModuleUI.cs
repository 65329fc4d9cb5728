// Stand-in for DOTween's UI module: shortcuts on uGUI graphics, canvas groups, rect transforms and sliders.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return DOFade((Graphic)target, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.ColorTween(target, () => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration, true);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return DOColor((Graphic)target, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTween(target, () => target.color, x => target.color = x, endValue, duration, false);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration,
            bool snapping = false)
        {
            return Vector(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, snapping, AxisConstraint.None);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration,
            bool snapping = false)
        {
            return Vector(target, () => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(0f, endValue), duration, snapping,
                AxisConstraint.Y);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration,
            bool snapping = false)
        {
            return Vector(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, snapping, AxisConstraint.None);
        }

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.value, x => target.value = x, endValue, duration).SetTarget(target);
            t.plugOptions.snapping = snapping;
            return t;
        }

        private static TweenerCore<Vector2, Vector2, VectorOptions> Vector(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter,
            Vector2 endValue, float duration, bool snapping, AxisConstraint axis)
        {
            var t = new TweenerCore<Vector2, Vector2, VectorOptions>(ValuePlugins.ForVector2, getter, setter, endValue, duration) { target = target };
            t.plugOptions.snapping = snapping;
            t.plugOptions.axisConstraint = axis;
            return t;
        }
    }
}
