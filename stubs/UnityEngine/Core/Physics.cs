// Stand-in for Unity physics queries: colliders are boxes (their world bounds); rays and spheres test against them, triggers against each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        private bool _isKinematic;
        private float _wokeAt = float.NegativeInfinity;

        // A body that stops being kinematic wakes up.
        public bool isKinematic
        {
            get { return _isKinematic; }
            set
            {
                if (_isKinematic && !value) _wokeAt = Time.time;
                _isKinematic = value;
            }
        }

        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        // Nothing moves bodies here: an awake body falls asleep once its wake counter (PhysX's 0.4 s) runs out at rest.
        public bool IsSleeping()
        {
            // A body never made kinematic keeps _wokeAt at negative infinity and reads as asleep
            // from the start, whereas a new Unity body starts awake.
            return Time.time - _wokeAt >= 0.4f;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // World bounds of a unit box on the transform; BoxCollider uses its own center and size.
        public Bounds bounds
        {
            // This is computed even for a disabled collider or an inactive object, for which Unity
            // gives an empty box.
            get { return WorldBounds(LocalCenter, LocalSize); }
        }

        internal virtual Vector3 LocalCenter
        {
            get { return Vector3.zero; }
        }

        internal virtual Vector3 LocalSize
        {
            get { return Vector3.one; }
        }

        internal Bounds WorldBounds(Vector3 center, Vector3 size)
        {
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    center.x + size.x * ((i & 1) == 0 ? -0.5f : 0.5f),
                    center.y + size.y * ((i & 2) == 0 ? -0.5f : 0.5f),
                    center.z + size.z * ((i & 4) == 0 ? -0.5f : 0.5f));
                b.Encapsulate(transform.TransformPoint(corner));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter
        {
            get { return center; }
        }

        internal override Vector3 LocalSize
        {
            get { return size; }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> _names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        private int _mask;

        public int value
        {
            get { return _mask; }
            set { _mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { _mask = intVal };
        }

        // Layers the project names get the next free user layer the first time they are asked for.
        public static int NameToLayer(string layerName)
        {
            lock (_names)
            {
                int index = _names.IndexOf(layerName);
                if (index < 0 && !string.IsNullOrEmpty(layerName) && _names.Count < 32)
                {
                    _names.Add(layerName);
                    index = _names.Count - 1;
                }
                return index;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (_names)
            {
                return layer >= 0 && layer < _names.Count ? _names[layer] : "";
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            // Because NameToLayer registers any name it does not know, an unknown name adds a bit
            // here, where Unity leaves it out of the mask.
            return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | (1 << l));
        }
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly HashSet<(int, int)> _ignored = new HashSet<(int, int)>();

        public static bool autoSyncTransforms { get; set; }
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool autoSimulation { get; set; } = true;

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            IgnoreLayerCollision(layer1, layer2, true);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore)
            {
                _ignored.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
            }
            else
            {
                _ignored.Remove((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            RaycastHit[] hits = Cast(ray, float.PositiveInfinity, DefaultRaycastLayers);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results)
        {
            return RaycastNonAlloc(origin, direction, results, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = Cast(new Ray(origin, direction), maxDistance, layerMask);
            int count = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, count);
            return count;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results)
        {
            Collider[] found = Colliders(DefaultRaycastLayers)
                .Where(c => Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius)
                .ToArray();
            int count = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, count);
            return count;
        }

        // The physics step's triggers: a trigger collider on a script that listens and another collider whose bounds start
        // (stop) overlapping each get OnTriggerEnter (OnTriggerExit) with the other.
        private static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        internal static void Simulate(IEnumerable<Behaviour> behaviours)
        {
            // Unlike Unity, no Rigidbody is needed and OnTriggerStay is never sent; only a
            // collider on an object with a script declaring a one-argument OnTriggerEnter acts as
            // a trigger.
            List<Collider> triggers = behaviours.Where(b => b.isActiveAndEnabled && Messages.Find(b.GetType(), "OnTriggerEnter", 1) != null)
                .SelectMany(b => b.gameObject.ComponentsOf(typeof(Collider)).Cast<Collider>()).Where(c => c.enabled && c.isTrigger).Distinct().ToList();
            List<Collider> colliders = triggers.Count == 0 ? new List<Collider>() : Colliders(~0).ToList();
            foreach (Collider trigger in triggers)
            {
                foreach (Collider other in colliders)
                {
                    bool overlapping = other != trigger && other.bounds.Intersects(trigger.bounds);
                    if (overlapping == _touching.Contains((trigger, other)))
                    {
                        continue;
                    }
                    if (overlapping)
                    {
                        _touching.Add((trigger, other));
                    }
                    else
                    {
                        _touching.Remove((trigger, other));
                    }
                    string message = overlapping ? "OnTriggerEnter" : "OnTriggerExit";
                    trigger.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                    // When both colliders are listening triggers, the pair is handled once in each
                    // direction of the loop, so each gets OnTriggerEnter and OnTriggerExit twice
                    // per contact, where Unity sends them once.
                    other.gameObject.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
                }
            }
            _touching.RemoveWhere(pair => !triggers.Contains(pair.Item1) || !colliders.Contains(pair.Item2));
        }

        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            return GameObject.All.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.ComponentsOf(typeof(Collider)).Cast<Collider>())
                .Where(c => c.enabled);
        }

        private static RaycastHit[] Cast(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            // queriesHitTriggers is not consulted, so triggers are hit as well; Unity skips them
            // when it is false.
            foreach (Collider collider in Colliders(layerMask))
            {
                if (collider.bounds.IntersectRay(ray, out float distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance) });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual Vector2 LocalSize
        {
            get { return Vector2.one; }
        }

        internal virtual Vector2 LocalOffset
        {
            get { return Vector2.zero; }
        }

        // The box the collider covers in world space (x, y).
        internal Bounds WorldBounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 size = LocalSize;
                // Circles are taken as squares: circles of radius 0.5 at (0,0) and (2,2) come out
                // √2 ≈ 1.41 apart in Distance, not 2√2 − 1 ≈ 1.83.
                return new Bounds(transform.TransformPoint(LocalOffset), new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0f));
            }
        }

        public ColliderDistance2D Distance(Collider2D collider)
        {
            Bounds a = WorldBounds;
            Bounds b = collider.WorldBounds;
            Vector3 pointA = a.ClosestPoint(b.center);
            Vector3 pointB = b.ClosestPoint(pointA);
            // Overlapping boxes give equal points and a distance of 0, whereas Unity reports a
            // negative distance when colliders overlap.
            return new ColliderDistance2D { pointA = pointA, pointB = pointB, distance = Vector2.Distance(pointA, pointB) };
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }

        internal override Vector2 LocalSize
        {
            get { return size; }
        }

        internal override Vector2 LocalOffset
        {
            get { return offset; }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Vector2 LocalSize
        {
            get { return new Vector2(radius * 2f, radius * 2f); }
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        private readonly List<Vector2[]> _paths = new List<Vector2[]>();

        public void SetPath(int index, Vector2[] points)
        {
            while (_paths.Count <= index)
            {
                _paths.Add(new Vector2[0]);
            }
            _paths[index] = points;
        }

        internal override Vector2 LocalSize
        {
            get
            {
                Vector2[] all = _paths.SelectMany(p => p).ToArray();
                // The box takes the size of the points but stays centred on the transform, so a
                // square path from (0,0) to (2,2) covers -1..1 locally, not 0..2 as in Unity.
                return all.Length == 0 ? Vector2.one : new Vector2(all.Max(p => p.x) - all.Min(p => p.x), all.Max(p => p.y) - all.Min(p => p.y));
            }
        }
    }

    public struct ColliderDistance2D
    {
        public Vector2 pointA { get; set; }
        public Vector2 pointB { get; set; }
        public float distance { get; set; }
    }
}
