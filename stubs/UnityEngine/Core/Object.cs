// Stand-in for UnityEngine.Object: Unity null semantics, names, instantiate (clone) and destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private static readonly ConditionalWeakTable<Object, object> _live = new ConditionalWeakTable<Object, object>();
        private int _instanceId = Interlocked.Increment(ref _nextId);
        internal bool _destroyed;
        private string _name = string.Empty;

        public Object()
        {
            _live.Add(this, null);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value ?? string.Empty); }
        }

        internal virtual string GetName()
        {
            return _name;
        }

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && _destroyed;
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o._destroyed;
        }

        internal static IEnumerable<Object> LiveObjects
        {
            get { return _live.Select(p => p.Key).Where(o => !o._destroyed).OrderBy(o => o._instanceId).ToList(); }
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x);
            bool yNull = !IsAlive(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, (position, rotation));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, (position, rotation));
        }

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? pose)
        {
            if (!IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (original is ScriptableObject)
            {
                ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
                ObjectCloner.CopyFields(original, instance, new Dictionary<Object, Object>());
                instance.name = original.name + "(Clone)";
                Messages.CallPlain(instance, "Awake");
                Messages.CallPlain(instance, "OnEnable");
                return instance;
            }
            if (sourceGo == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.Reinit();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = ObjectCloner.CloneTree(sourceGo, parent, worldPositionStays, pose, out Dictionary<Object, Object> map);
            return original is GameObject ? clone : map[original];
        }

        private void Reinit()
        {
            _instanceId = Interlocked.Increment(ref _nextId);
            _destroyed = false;
            _live.Add(this, null);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
            {
                EngineLoop.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsAlive(obj))
            {
                // allowDestroyingAssets is ignored here, unlike Unity, which refuses to destroy an
                // asset unless it is true.
                obj.DestroyNow();
            }
        }

        internal virtual void DestroyNow()
        {
            if (this is ScriptableObject)
            {
                Messages.CallPlain(this, "OnDisable");
                Messages.CallPlain(this, "OnDestroy");
            }
            _destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // A child object's whole hierarchy is moved from its root; Unity instead warns
                // that DontDestroyOnLoad only works for root GameObjects and leaves the object
                // where it is.
                go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
            }
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Find(typeof(T), false).Cast<T>().ToArray();
        }

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsInterface)
            {
                foreach (GameObject go in GameObject.All.ToList())
                {
                    if (!includeInactive && !go.activeInHierarchy)
                    {
                        continue;
                    }
                    if (type.IsInstanceOfType(go))
                    {
                        yield return go;
                    }
                    foreach (Component c in go.ComponentsOf(type))
                    {
                        yield return c;
                    }
                }
                yield break;
            }
            foreach (Object o in LiveObjects)
            {
                if (type.IsInstanceOfType(o))
                {
                    yield return o;
                }
            }
        }
    }
}
