// Stand-in for DOTween's Material shortcuts (ShortcutExtensions) and the Sprite module (DOTweenModuleSprite).
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
        {
            return ColorTween(target, () => target.color, x => target.color = x, endValue, duration, false);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, string property, float duration)
        {
            return ColorTween(target, () => target.GetColor(property), x => target.SetColor(property, x),
                new Color(0f, 0f, 0f, endValue), duration, true);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOOffset(this Material target, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(ValuePlugins.ForVector2, () => target.mainTextureOffset,
                x => target.mainTextureOffset = x, endValue, duration) { target = target };
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTween(target, () => target.color, x => target.color = x, endValue, duration, false);
        }
    }
}
