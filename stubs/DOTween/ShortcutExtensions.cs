// Stand-in for DOTween's shortcut extensions on Transform and Component (DOMove, DOScale, DORotate, DOJump, DOPunch..., DOKill).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, bool snapping = false, AxisConstraint axis = AxisConstraint.None)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(ValuePlugins.ForVector3, getter, setter, endValue, duration) { target = target };
            t.plugOptions.snapping = snapping;
            t.plugOptions.axisConstraint = axis;
            return t;
        }

        internal static TweenerCore<Color, Color, ColorOptions> ColorTween(object target, DOGetter<Color> getter, DOSetter<Color> setter,
            Color endValue, float duration, bool alphaOnly)
        {
            var t = new TweenerCore<Color, Color, ColorOptions>(ValuePlugins.ForColor, getter, setter, endValue, duration) { target = target };
            t.plugOptions.alphaOnly = alphaOnly;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, x => target.position = x, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, x => target.position = x, new Vector3(endValue, 0f, 0f), duration, snapping, AxisConstraint.X);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, x => target.position = x, new Vector3(0f, endValue, 0f), duration, snapping, AxisConstraint.Y);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, x => target.position = x, new Vector3(0f, 0f, endValue), duration, snapping, AxisConstraint.Z);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, x => target.localPosition = x, new Vector3(endValue, 0f, 0f), duration, snapping, AxisConstraint.X);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, x => target.localPosition = x, new Vector3(0f, endValue, 0f), duration, snapping, AxisConstraint.Y);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, x => target.localPosition = x, new Vector3(0f, 0f, endValue), duration, snapping, AxisConstraint.Z);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
        {
            return Vector(target, () => target.localScale, x => target.localScale = x, new Vector3(0f, endValue, 0f), duration, false, AxisConstraint.Y);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(ValuePlugins.ForEuler, () => target.rotation, x => target.rotation = x,
                endValue, duration) { target = target };
            t.plugOptions.rotateMode = mode;
            return t;
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(ValuePlugins.ForEuler, () => target.localRotation,
                x => target.localRotation = x, endValue, duration) { target = target };
            t.plugOptions.rotateMode = mode;
            return t;
        }

        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new TweenerCore<Quaternion, Quaternion, NoOptions>(ValuePlugins.ForQuaternion, () => target.rotation, x => target.rotation = x,
                endValue, duration) { target = target };
        }

        /// <summary>Turns the transform to face the given world point (end rotation computed when the tween starts).</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None,
            Vector3? up = null)
        {
            // The axisConstraint argument is never read in this stub, unlike DOTween, which limits
            // the turn to the given axis; up is still used for the look rotation.
            var plugin = new ValuePlugin<Quaternion, Quaternion, NoOptions>(
                (t, v) =>
                {
                    Vector3 direction = towards - target.position;
                    t.endValue = direction.sqrMagnitude > 0f ? Quaternion.LookRotation(direction, up ?? Vector3.up) : v;
                    return v;
                },
                (a, b) => b,
                (t, e) => Quaternion.SlerpUnclamped(t.startValue, t.endValue, e));
            return new TweenerCore<Quaternion, Quaternion, NoOptions>(plugin, () => target.rotation, x => target.rotation = x, Quaternion.identity,
                duration) { target = target };
        }

        /// <summary>
        /// The snapping argument is ignored in this stub, unlike DOTween, where it rounds the
        /// jump's positions to whole values.
        /// </summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.position, x => target.position = x, endValue, jumpPower, numJumps, duration);
        }

        /// <summary>
        /// The snapping argument is ignored here too, unlike DOTween, which rounds the local
        /// positions when it is set.
        /// </summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.localPosition, x => target.localPosition = x, endValue, jumpPower, numJumps, duration);
        }

        /// <summary>A straight move to the end with numJumps arcs of jumpPower height added on y.</summary>
        private static Sequence Jump(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float jumpPower,
            int numJumps, float duration)
        {
            int jumps = Math.Max(1, numJumps);
            var plugin = new ValuePlugin<Vector3, Vector3, VectorOptions>((t, v) => v, (a, b) => a + b, (t, e) =>
            {
                Vector3 position = Vector3.LerpUnclamped(t.startValue, t.endValue, e);
                float u = Mathf.Clamp01(e) * jumps;
                float f = u - (float)Math.Floor(u);
                position.y += 4f * f * (1f - f) * jumpPower;
                return position;
            });
            var jump = new TweenerCore<Vector3, Vector3, VectorOptions>(plugin, getter, setter, endValue, duration) { target = target, ease = Ease.Linear };
            Sequence sequence = DOTween.Sequence();
            sequence.target = target;
            return sequence.Append(jump);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var plugin = new ValuePlugin<Vector3, Vector3, VectorOptions>((t, v) => v, (a, b) => a + b,
                (t, e) => t.startValue + punch * Punch(e, vibrato, elasticity));
            return new TweenerCore<Vector3, Vector3, VectorOptions>(plugin, () => target.localScale, x => target.localScale = x, punch, duration)
                { target = target, ease = Ease.Linear };
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var plugin = new ValuePlugin<Quaternion, Vector3, QuaternionOptions>((t, v) => v.eulerAngles, (a, b) => a + b,
                (t, e) => Quaternion.Euler(t.startValue + punch * Punch(e, vibrato, elasticity)));
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(plugin, () => target.localRotation, x => target.localRotation = x, punch,
                duration) { target = target, ease = Ease.Linear };
        }

        /// <summary>Out and back to 0 with vibrato half-waves fading out; swings below 0 scaled by elasticity.</summary>
        private static float Punch(float e, int vibrato, float elasticity)
        {
            if (e <= 0f || e >= 1f)
            {
                return 0f;
            }
            int waves = Math.Max(1, vibrato);
            float value = (float)Math.Sin(Math.PI * waves * e) * (waves > 1 ? 1f - e : 1f);
            return value < 0f ? value * elasticity : value;
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f,
            bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            return DOShakeRotation(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut, randomnessMode);
        }

        /// <summary>Swings the local rotation around its start, alternating sides vibrato times, back to the start at the end.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f,
            bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            // In this stub, randomness only sets each swing's size to between half and full
            // strength, and randomnessMode is unused. In DOTween, randomness is the angle by which
            // each shake's direction may vary.
            int shakes = Math.Max(1, vibrato);
            var random = new System.Random();
            var offsets = new Vector3[shakes + 1];
            for (int k = 0; k < shakes; k++)
            {
                float size = (k % 2 == 0 ? 1f : -1f) * (randomness > 0f ? 0.5f + 0.5f * (float)random.NextDouble() : 1f)
                    * (fadeOut ? 1f - (float)k / shakes : 1f);
                offsets[k] = strength * size;
            }
            var plugin = new ValuePlugin<Quaternion, Vector3, QuaternionOptions>((t, v) => v.eulerAngles, (a, b) => a + b, (t, e) =>
            {
                float u = Mathf.Clamp01(e) * shakes;
                int k = Math.Min((int)u, shakes - 1);
                Vector3 from = k == 0 ? Vector3.zero : offsets[k - 1];
                return Quaternion.Euler(t.startValue + Vector3.Lerp(from, offsets[k], u - k) * (e >= 1f ? 0f : 1f));
            });
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(plugin, () => target.localRotation, x => target.localRotation = x, strength,
                duration) { target = target, ease = Ease.Linear };
        }

        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // The gizmoColor argument is ignored in this stub, unlike DOTween, which uses it to
            // colour the path drawn in the editor.
            var t = DOTween.To(PathPlugin.Get(), () => target.position, x => target.position = x, new Path(pathType, path, resolution), duration)
                .SetTarget(target);
            t.plugOptions.mode = pathMode;
            return t;
        }

        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // As with DOPath, gizmoColor is dropped here rather than passed on for drawing the
            // path.
            var t = DOTween.To(PathPlugin.Get(), () => target.localPosition, x => target.localPosition = x, new Path(pathType, path, resolution),
                duration).SetTarget(target);
            t.plugOptions.mode = pathMode;
            t.plugOptions.isLocal = true;
            return t;
        }

        /// <summary>Kills the tweens whose target is this component; with complete, they jump to their end first.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillTarget(target, complete);
        }
    }
}
