// Stand-in for DOTween's TweenerCore, getter/setter delegates and plugin base: a tweener of one value through a plugin.
using DG.Tweening.Plugins.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public TPlugOptions plugOptions;

        internal T2 startValue;
        internal T2 endValue;
        internal readonly DOGetter<T1> getter;
        internal readonly DOSetter<T1> setter;
        internal readonly ABSTweenPlugin<T1, T2, TPlugOptions> plugin;
        private bool _fromApplied;

        internal TweenerCore(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.plugin = plugin;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override void Startup()
        {
            if (_fromApplied)
            {
                return;
            }
            startValue = plugin.ConvertToStartValue(this, getter());
            if (isRelative)
            {
                endValue = plugin.Add(startValue, endValue);
            }
        }

        /// <summary>From(): the given value becomes the start (set at once), the current value the end.</summary>
        internal override void ApplyFrom(bool relative)
        {
            T2 current = plugin.ConvertToStartValue(this, getter());
            startValue = relative ? plugin.Add(current, endValue) : endValue;
            endValue = current;
            isRelative = false;
            _fromApplied = true;
            Evaluate(0f);
        }

        internal override void Evaluate(float easedTime)
        {
            setter(plugin.Evaluate(this, easedTime));
        }
    }
}

namespace DG.Tweening.Plugins.Core
{
    using DG.Tweening.Core;

    public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        /// <summary>The tween's start value, from the target's current value.</summary>
        internal abstract T2 ConvertToStartValue(TweenerCore<T1, T2, TPlugOptions> t, T1 value);

        internal abstract T2 Add(T2 a, T2 b);

        /// <summary>The value at eased progress (may go beyond 0..1 for overshooting eases).</summary>
        internal abstract T1 Evaluate(TweenerCore<T1, T2, TPlugOptions> t, float easedTime);
    }
}
