// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (enabled state and the activation messages).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject?._transform; }
        }

        internal override string GetName()
        {
            return _gameObject != null ? _gameObject.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (_gameObject != null)
            {
                _gameObject.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(System.Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            return _gameObject.TryGetComponent(out component);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            _gameObject.GetComponentsInChildren(includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>(false);
        }

        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (_destroyed)
            {
                return;
            }
            if (this is Behaviour behaviour)
            {
                behaviour._enabled = false;
                behaviour.UpdateActivation();
            }
            DestroyCore();
        }

        // OnDestroy (for behaviours that were awoken), stops coroutines, removes the component from its object.
        internal void DestroyCore()
        {
            if (_destroyed)
            {
                return;
            }
            if (this is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
            if (this is Behaviour behaviour && behaviour._awoken)
            {
                Messages.Call(behaviour, "OnDestroy");
            }
            _gameObject?._components.Remove(this);
            _destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _awoken;
        internal bool _active;
        internal bool _started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    UpdateActivation();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _active; }
        }

        // Runs Awake the first time the object is active, then OnEnable/OnDisable when the enabled-and-active state flips.
        internal void UpdateActivation()
        {
            if (_destroyed || _gameObject == null || GameObject._suspend > 0)
            {
                return;
            }
            if (!_awoken && _gameObject.activeInHierarchy)
            {
                _awoken = true;
                Messages.Call(this, "Awake");
                if (_destroyed)
                {
                    return;
                }
            }
            bool active = _enabled && _gameObject.activeInHierarchy;
            if (active == _active)
            {
                return;
            }
            _active = active;
            if (active)
            {
                EngineLoop.Register(this);
                Messages.Call(this, "OnEnable");
            }
            else
            {
                Messages.Call(this, "OnDisable");
            }
        }
    }
}
