// Stand-in for DOTween's path tweening: Path (waypoints made into a polyline), PathOptions and PathPlugin.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path
    {
        private readonly PathType _type;
        private readonly Vector3[] _waypoints;
        private readonly int _subdivisions;
        private readonly List<Vector3> _points = new List<Vector3>();
        private readonly List<float> _lengths = new List<float>();
        private readonly List<int> _reachedWaypoint = new List<int>();
        internal int lastWaypoint = -1;

        public Path(PathType type, Vector3[] waypoints, int subdivisionsXSegment, Color? gizmoColor = null)
        {
            _type = type;
            _waypoints = waypoints;
            _subdivisions = subdivisionsXSegment;
        }

        internal Vector3 Start => _points[0];

        /// <summary>Builds the polyline from the start position (waypoint 0) through the given waypoints.</summary>
        internal Path Build(Vector3 start)
        {
            var all = new List<Vector3> { start };
            all.AddRange(_waypoints);
            _points.Clear();
            _lengths.Clear();
            _reachedWaypoint.Clear();
            _points.Add(start);
            _lengths.Add(0f);
            _reachedWaypoint.Add(0);
            int steps = _type == PathType.CatmullRom ? Math.Max(1, _subdivisions) : 1;
            for (int i = 0; i < all.Count - 1; i++)
            {
                Vector3 p0 = all[Math.Max(i - 1, 0)];
                Vector3 p1 = all[i];
                Vector3 p2 = all[i + 1];
                Vector3 p3 = all[Math.Min(i + 2, all.Count - 1)];
                for (int s = 1; s <= steps; s++)
                {
                    float u = (float)s / steps;
                    Vector3 point = s == steps ? p2 : 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
                        + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
                    _lengths.Add(_lengths[_lengths.Count - 1] + Vector3.Distance(_points[_points.Count - 1], point));
                    _points.Add(point);
                    _reachedWaypoint.Add(s == steps ? i + 1 : i);
                }
            }
            lastWaypoint = -1;
            return this;
        }

        /// <summary>The point at a fraction of the path's length, and the last waypoint passed there.</summary>
        internal Vector3 Evaluate(float fraction, out int waypoint)
        {
            int last = _points.Count - 1;
            float total = _lengths[last];
            float distance = fraction * total;
            if (total <= 0f || distance >= total)
            {
                waypoint = _reachedWaypoint[last];
                return _points[last];
            }
            if (distance <= 0f)
            {
                waypoint = 0;
                return _points[0];
            }
            int i = 0;
            while (_lengths[i + 1] < distance)
            {
                i++;
            }
            waypoint = _reachedWaypoint[i];
            float segment = _lengths[i + 1] - _lengths[i];
            return Vector3.Lerp(_points[i], _points[i + 1], segment > 0f ? (distance - _lengths[i]) / segment : 1f);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct PathOptions
    {
        /// <summary>
        /// mode is never read in this stub, unlike DOTween, which uses it to shape the look-at
        /// rotation (TopDown2D, for one, turns the target only about its up axis).
        /// </summary>
        public PathMode mode;
        internal AxisConstraint lockPositionAxis;
        internal bool hasLookAt;
        internal float lookAhead;
        internal Vector3? up;
        internal bool isLocal;
    }
}

namespace DG.Tweening.Plugins
{
    public class PathPlugin : ABSTweenPlugin<Vector3, Path, PathOptions>
    {
        private static readonly PathPlugin _instance = new PathPlugin();

        public static ABSTweenPlugin<Vector3, Path, PathOptions> Get()
        {
            return _instance;
        }

        internal override Path ConvertToStartValue(TweenerCore<Vector3, Path, PathOptions> t, Vector3 value)
        {
            return t.endValue.Build(value);
        }

        internal override Path Add(Path a, Path b)
        {
            return b;
        }

        internal override Vector3 Evaluate(TweenerCore<Vector3, Path, PathOptions> t, float easedTime)
        {
            Path path = t.endValue;
            PathOptions options = t.plugOptions;
            Vector3 position = path.Evaluate(easedTime, out int waypoint);
            AxisConstraint lockAxis = options.lockPositionAxis;
            if ((lockAxis & AxisConstraint.X) != 0)
            {
                position.x = path.Start.x;
            }
            if ((lockAxis & AxisConstraint.Y) != 0)
            {
                position.y = path.Start.y;
            }
            if ((lockAxis & AxisConstraint.Z) != 0)
            {
                position.z = path.Start.z;
            }
            if (waypoint < path.lastWaypoint)
            {
                path.lastWaypoint = -1;
            }
            while (path.lastWaypoint < waypoint)
            {
                path.lastWaypoint++;
                t.onWaypointChange?.Invoke(path.lastWaypoint);
            }
            if (options.hasLookAt && t.target is Transform transform)
            {
                Vector3 direction = easedTime + options.lookAhead <= 1f
                    ? path.Evaluate(easedTime + options.lookAhead, out _) - position
                    : position - path.Evaluate(easedTime - options.lookAhead, out _);
                if (direction.sqrMagnitude > 0f)
                {
                    Quaternion rotation = Quaternion.LookRotation(direction, options.up ?? Vector3.up);
                    if (options.isLocal)
                    {
                        transform.localRotation = rotation;
                    }
                    else
                    {
                        transform.rotation = rotation;
                    }
                }
            }
            return position;
        }
    }
}
