// Stand-in for DOTween's static entry points (DOTween, DOVirtual) and the extension methods that set up and control tweens.
using System.Threading.Tasks;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static int PauseAll()
        {
            int count = 0;
            foreach (Tween tween in TweenManager.Tweens)
            {
                if (tween.active && tween.playing && tween.sequenceParent == null)
                {
                    tween.playing = false;
                    count++;
                }
            }
            return count;
        }

        public static int PlayAll()
        {
            int count = 0;
            foreach (Tween tween in TweenManager.Tweens)
            {
                if (tween.active && !tween.playing && !tween.isComplete && tween.sequenceParent == null)
                {
                    tween.playing = true;
                    count++;
                }
            }
            return count;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(ValuePlugins.ForFloat, getter, setter, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(ValuePlugins.ForColor, getter, setter, endValue, duration);
        }

        public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter,
            DOSetter<T1> setter, T2 endValue, float duration) where TPlugOptions : struct
        {
            return new TweenerCore<T1, T2, TPlugOptions>(plugin, getter, setter, endValue, duration);
        }

        /// <summary>A virtual tween of a float from startValue to endValue, handed to the setter.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float value = startValue;
            return To(() => value, x =>
            {
                value = x;
                setter(x);
            }, endValue, duration);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.AddInterval(delay);
            sequence.onComplete = callback;
            sequence.isIndependentUpdate = ignoreTimeScale;
            return sequence;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return SetLoops(t, loops, t.loopType);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!t.startupDone && t.sequenceParent == null)
            {
                t.loops = loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.startupDone && t.sequenceParent == null)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.isRelative = true;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween
        {
            t.updateType = updateType;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            return From(t, false);
        }

        public static T From<T>(this T t, bool isRelative) where T : Tweener
        {
            if (!t.startupDone && t.sequenceParent == null)
            {
                t.ApplyFrom(isRelative);
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            t.onWaypointChange = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddTween(s.duration, t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(s.duration, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }

        /// <summary>
        /// forwardDirection is ignored in this stub, unlike DOTween, which uses it as the forward
        /// axis for the path's look-at rotation; only lookAhead and up reach the plugin here.
        /// </summary>
        public static TweenerCore<Vector3, Path, PathOptions> SetLookAt(this TweenerCore<Vector3, Path, PathOptions> t, float lookAhead,
            Vector3? forwardDirection = null, Vector3? up = null)
        {
            t.plugOptions.hasLookAt = true;
            t.plugOptions.lookAhead = lookAhead;
            t.plugOptions.up = up;
            return t;
        }

        /// <summary>
        /// lockRotation is ignored in this stub, unlike DOTween, which keeps the look-at rotation
        /// from turning about the locked axes; only the position lock is stored.
        /// </summary>
        public static TweenerCore<Vector3, Path, PathOptions> SetOptions(this TweenerCore<Vector3, Path, PathOptions> t, AxisConstraint lockPosition,
            AxisConstraint lockRotation = AxisConstraint.None)
        {
            t.plugOptions.lockPositionAxis = lockPosition;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null)
            {
                return;
            }
            if (complete)
            {
                t.DoComplete();
            }
            t.DoKill();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && t.sequenceParent == null && !t.isComplete)
            {
                t.playing = true;
            }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active && t.sequenceParent == null)
            {
                t.playing = false;
            }
            return t;
        }

        public static void Complete(this Tween t)
        {
            t.DoComplete();
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            t.DoRewind(includeDelay);
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsComplete(this Tween t)
        {
            return t.active && t.isComplete;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.active && t.playing && !t.isComplete;
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t.duration <= 0f)
            {
                return t.isComplete ? 1f : 0f;
            }
            if (includeLoops && t.loops > 0)
            {
                return t.elapsed / t.FullDuration;
            }
            float inLoop = t.elapsed % t.duration;
            return inLoop == 0f && t.elapsed > 0f ? 1f : inLoop / t.duration;
        }
    }

    public static class DOTweenModuleUnityVersion
    {
        /// <summary>A task that ends when the tween completes or is killed.</summary>
        public static Task AsyncWaitForCompletion(this Tween t)
        {
            if (!t.active || t.isComplete)
            {
                return Task.CompletedTask;
            }
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            t.Finished += () => completion.TrySetResult(true);
            return completion.Task;
        }
    }
}
