// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable), lookup, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        // While > 0, a prefab or a clone is being built: components get no Awake/OnEnable until it is done.
        internal static int _suspend;

        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal int _sceneHandle;
        // A prefab asset: outside every scene, its behaviours never run; Instantiate makes live copies.
        internal bool _isAsset;
        private bool _activeSelf = true;
        private int _layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _sceneHandle = SceneManagement.SceneManager.ActiveHandle;
            bool rect = components.Contains(typeof(RectTransform));
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            All.Add(this);
            foreach (Type type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || _isAsset)
                {
                    return false;
                }
                Transform parent = _transform._parent;
                return _activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public SceneManagement.Scene scene
        {
            get { return new SceneManagement.Scene(_transform.root.gameObject._sceneHandle); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed)
            {
                return;
            }
            _activeSelf = value;
            RefreshActivation();
        }

        // Brings every behaviour below this object in line with its active/enabled state (Awake, OnEnable, OnDisable).
        internal void RefreshActivation()
        {
            if (_suspend > 0)
            {
                return;
            }
            foreach (GameObject go in _transform.SelfAndDescendants().Select(t => t.gameObject).ToList())
            {
                if (go._destroyed)
                {
                    continue;
                }
                bool active = go.activeInHierarchy;
                foreach (Component c in go._components.ToList())
                {
                    if (c is Behaviour b)
                    {
                        b.UpdateActivation();
                    }
                    if (!active && c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal void MoveToScene(SceneManagement.SceneData scene)
        {
            _transform.root.gameObject._sceneHandle = scene.handle;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return _transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return _transform as RectTransform ?? _transform.ReplaceWithRect();
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: " + componentType + " is not a concrete component type");
                return null;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            if (component is Behaviour behaviour)
            {
                behaviour.UpdateActivation();
            }
            return component;
        }

        internal IEnumerable<Component> ComponentsOf(Type type)
        {
            return _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToList();
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return ComponentsOf(type).FirstOrDefault();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return ComponentsOf(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return ComponentsOf(type).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _transform.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.ComponentsOf(typeof(T)))
                .Cast<T>()
                .ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null)
                {
                    return (T)(object)c;
                }
            }
            return default;
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in All.Where(g => g._transform._parent == null && g.activeInHierarchy && g.name == parts[0]).ToList())
                {
                    Transform found = parts.Length == 1 ? root._transform : root._transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            return All.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        // ---- messages ----

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = _transform; t != null; t = t._parent)
            {
                received |= Send(t.gameObject, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        private static bool Send(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.ComponentsOf(typeof(MonoBehaviour)).Cast<MonoBehaviour>())
            {
                if (!mb.isActiveAndEnabled)
                {
                    continue;
                }
                MethodInfo method = Messages.Find(mb.GetType(), methodName, value == null ? 0 : 1)
                    ?? (value == null ? Messages.Find(mb.GetType(), methodName, 1) : null);
                if (method != null)
                {
                    received = true;
                    object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
                    Messages.Invoke(mb, method, args);
                }
            }
            return received;
        }

        // ---- destroy ----

        internal override void DestroyNow()
        {
            if (_destroyed)
            {
                return;
            }
            List<GameObject> tree = _transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            foreach (GameObject go in tree)
            {
                go._activeSelf = false;
            }
            foreach (GameObject go in tree)
            {
                foreach (Behaviour b in go._components.OfType<Behaviour>().ToList())
                {
                    b.UpdateActivation();
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go._components.ToList())
                {
                    c.DestroyCore();
                }
                go._destroyed = true;
                All.Remove(go);
            }
            _transform._parent?._children.Remove(_transform);
            _transform._parent = null;
        }
    }
}
