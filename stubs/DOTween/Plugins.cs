// Stand-in for DOTween's value plugins and their option structs: how each value type moves from start to end.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
        internal bool snapping;
    }

    public struct VectorOptions
    {
        internal AxisConstraint axisConstraint;
        internal bool snapping;
    }

    public struct ColorOptions
    {
        internal bool alphaOnly;
    }

    public struct QuaternionOptions
    {
        internal RotateMode rotateMode;
    }

    public struct NoOptions
    {
    }
}

namespace DG.Tweening.Plugins
{
    using DG.Tweening.Plugins.Options;

    /// <summary>A plugin made of three functions.</summary>
    internal sealed class ValuePlugin<T1, T2, TPlugOptions> : ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        private readonly Func<TweenerCore<T1, T2, TPlugOptions>, T1, T2> _toStart;
        private readonly Func<T2, T2, T2> _add;
        private readonly Func<TweenerCore<T1, T2, TPlugOptions>, float, T1> _evaluate;

        internal ValuePlugin(Func<TweenerCore<T1, T2, TPlugOptions>, T1, T2> toStart, Func<T2, T2, T2> add,
            Func<TweenerCore<T1, T2, TPlugOptions>, float, T1> evaluate)
        {
            _toStart = toStart;
            _add = add;
            _evaluate = evaluate;
        }

        internal override T2 ConvertToStartValue(TweenerCore<T1, T2, TPlugOptions> t, T1 value) => _toStart(t, value);

        internal override T2 Add(T2 a, T2 b) => _add(a, b);

        internal override T1 Evaluate(TweenerCore<T1, T2, TPlugOptions> t, float easedTime) => _evaluate(t, easedTime);
    }

    internal static class ValuePlugins
    {
        internal static readonly ValuePlugin<float, float, FloatOptions> ForFloat = new ValuePlugin<float, float, FloatOptions>(
            (t, v) => v, (a, b) => a + b,
            (t, e) =>
            {
                float v = Mathf.LerpUnclamped(t.startValue, t.endValue, e);
                return t.plugOptions.snapping ? (float)Math.Round(v) : v;
            });

        internal static readonly ValuePlugin<Vector3, Vector3, VectorOptions> ForVector3 = new ValuePlugin<Vector3, Vector3, VectorOptions>(
            (t, v) => v, (a, b) => a + b,
            (t, e) =>
            {
                Vector3 v = Vector3.LerpUnclamped(t.startValue, t.endValue, e);
                AxisConstraint axis = t.plugOptions.axisConstraint;
                if (axis != AxisConstraint.None)
                {
                    Vector3 current = t.getter();
                    v = new Vector3(axis == AxisConstraint.X ? v.x : current.x, axis == AxisConstraint.Y ? v.y : current.y,
                        axis == AxisConstraint.Z ? v.z : current.z);
                }
                return t.plugOptions.snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
            });

        internal static readonly ValuePlugin<Vector2, Vector2, VectorOptions> ForVector2 = new ValuePlugin<Vector2, Vector2, VectorOptions>(
            (t, v) => v, (a, b) => a + b,
            (t, e) =>
            {
                Vector2 v = Vector2.LerpUnclamped(t.startValue, t.endValue, e);
                AxisConstraint axis = t.plugOptions.axisConstraint;
                if (axis != AxisConstraint.None)
                {
                    Vector2 current = t.getter();
                    v = new Vector2(axis == AxisConstraint.X ? v.x : current.x, axis == AxisConstraint.Y ? v.y : current.y);
                }
                return t.plugOptions.snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
            });

        internal static readonly ValuePlugin<Color, Color, ColorOptions> ForColor = new ValuePlugin<Color, Color, ColorOptions>(
            (t, v) => v, (a, b) => a + b,
            (t, e) =>
            {
                Color v = Color.LerpUnclamped(t.startValue, t.endValue, e);
                if (t.plugOptions.alphaOnly)
                {
                    Color current = t.getter();
                    current.a = v.a;
                    return current;
                }
                return v;
            });

        /// <summary>Rotations given as euler angles: Fast takes the short way per axis, FastBeyond360 (or relative) turns the whole amount.</summary>
        internal static readonly ValuePlugin<Quaternion, Vector3, QuaternionOptions> ForEuler = new ValuePlugin<Quaternion, Vector3, QuaternionOptions>(
            (t, v) => v.eulerAngles, (a, b) => a + b,
            (t, e) =>
            {
                Vector3 s = t.startValue;
                Vector3 end = t.endValue;
                // WorldAxisAdd and LocalAxisAdd fall through to a plain euler lerp here, unlike
                // DOTween, which adds the rotation around the world or local axes.
                if (t.plugOptions.rotateMode == RotateMode.Fast && !t.isRelative)
                {
                    end = new Vector3(s.x + Mathf.DeltaAngle(s.x, end.x), s.y + Mathf.DeltaAngle(s.y, end.y), s.z + Mathf.DeltaAngle(s.z, end.z));
                }
                return Quaternion.Euler(Vector3.LerpUnclamped(s, end, e));
            });

        internal static readonly ValuePlugin<Quaternion, Quaternion, NoOptions> ForQuaternion = new ValuePlugin<Quaternion, Quaternion, NoOptions>(
            (t, v) => v, (a, b) => a * b,
            (t, e) => Quaternion.SlerpUnclamped(t.startValue, t.endValue, e));
    }
}
