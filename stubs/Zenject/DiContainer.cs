// Stand-in for Zenject's DiContainer: bindings, resolving, [Inject] injection, constructor injection and instantiation (objects, components, prefabs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        private const BindingFlags DeclaredMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly List<KeyValuePair<Type, object>> NoArguments = new List<KeyValuePair<Type, object>>();

        private readonly DiContainer _parent;
        private readonly List<BindInfo> _bindings = new List<BindInfo>();
        private readonly List<object> _injectQueue = new List<object>();
        private readonly List<Type> _building = new List<Type>();
        private bool _rootsResolved;

        public DiContainer()
        {
        }

        internal DiContainer(DiContainer parent)
        {
            _parent = parent;
        }

        // ---- Bind ----

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return Binder<ConcreteIdBinderGeneric<TContract>>(typeof(TContract));
        }

        public ConcreteIdBinderNonGeneric Bind(params Type[] contractTypes)
        {
            return Binder<ConcreteIdBinderNonGeneric>(contractTypes);
        }

        public FromBinderNonGeneric BindInterfacesTo<T>()
        {
            var binder = Binder<FromBinderNonGeneric>(typeof(T).GetInterfaces());
            binder.Info.Concrete = typeof(T);
            return binder;
        }

        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>()
        {
            var binder = Binder<FromBinderNonGeneric>(typeof(T).GetInterfaces().Append(typeof(T)).ToArray());
            binder.Info.Concrete = typeof(T);
            return binder;
        }

        public IdScopeConcreteIdArgConditionCopyNonLazyBinder BindInstance<TContract>(TContract instance)
        {
            var binder = Binder<IdScopeConcreteIdArgConditionCopyNonLazyBinder>(typeof(TContract));
            binder.Info.HasInstance = true;
            binder.Info.Instance = instance;
            QueueForInjectWhileInstalling(instance);
            return binder;
        }

        private T Binder<T>(params Type[] contracts) where T : IfNotBoundBinder, new()
        {
            var info = new BindInfo();
            info.Contracts.AddRange(contracts);
            _bindings.Add(info);
            return new T { Info = info, BindContainer = this };
        }

        public void Install<TInstaller>() where TInstaller : InstallerBase
        {
            Instantiate<TInstaller>().InstallBindings();
        }

        public bool HasBinding<TContract>()
        {
            return FindBindings(typeof(TContract)).Count > 0;
        }

        // ---- Resolve ----

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract), null, new List<KeyValuePair<Type, object>>(), false, null);
        }

        /// <summary>The bindings for a contract, from the nearest container that has any.</summary>
        private List<(DiContainer, BindInfo)> FindBindings(Type contract)
        {
            for (DiContainer container = this; container != null; container = container._parent)
            {
                var found = container._bindings.Where(b => b.Contracts.Contains(contract)).Select(b => (container, b)).ToList();
                if (found.Count > 0)
                {
                    return found;
                }
            }
            return new List<(DiContainer, BindInfo)>();
        }

        /// <summary>One value for a dependency: from the extra arguments (used up in order), then the bindings.</summary>
        private object Resolve(Type type, Type asker, List<KeyValuePair<Type, object>> args, bool optional, object defaultValue)
        {
            int argIndex = args.FindIndex(a => type.IsAssignableFrom(a.Key));
            if (argIndex >= 0)
            {
                object value = args[argIndex].Value;
                args.RemoveAt(argIndex);
                return value;
            }
            if (type == typeof(DiContainer))
            {
                return this;
            }
            // A List<T> dependency is looked up as a contract of its own here, where Zenject fills
            // it with the instances of every binding of T.
            var found = FindBindings(type);
            if (found.Count > 1)
            {
                throw new ZenjectException("Found multiple matches when only one was expected for type '" + type + "'" + AskedBy(asker) + ".");
            }
            if (found.Count == 0)
            {
                if (optional)
                {
                    return defaultValue;
                }
                throw new ZenjectException("Unable to resolve '" + type + "'" + AskedBy(asker) + ": nothing is bound to it.");
            }
            return found[0].Item1.Provide(found[0].Item2, type);
        }

        private static string AskedBy(Type asker)
        {
            return asker == null ? "" : " while building object with type '" + asker + "'";
        }

        private object Provide(BindInfo info, Type contract)
        {
            if (info.HasInstance)
            {
                InjectIfQueued(info.Instance);
                return info.Instance;
            }
            Type concrete = info.Concrete ?? contract;
            if (info.Single && info.Singles.TryGetValue(concrete, out object single))
            {
                return single;
            }
            return Instantiate(concrete, new List<KeyValuePair<Type, object>>(info.Arguments), info.Single ? o => info.Singles[concrete] = o : null);
        }

        // ---- Instantiate ----

        public T Instantiate<T>()
        {
            return (T)Instantiate(typeof(T), new List<KeyValuePair<Type, object>>());
        }

        public object Instantiate(Type concreteType)
        {
            return Instantiate(concreteType, new List<KeyValuePair<Type, object>>());
        }

        internal object Instantiate(Type concrete, List<KeyValuePair<Type, object>> args, Action<object> created = null)
        {
            if (concrete.IsAbstract || concrete.IsInterface)
            {
                throw new ZenjectException("Cannot instantiate abstract type '" + concrete + "'; bind it to a concrete type.");
            }
            if (typeof(Component).IsAssignableFrom(concrete))
            {
                throw new ZenjectException("Cannot create component '" + concrete + "' with new; use InstantiateComponent or a prefab.");
            }
            if (_building.Contains(concrete))
            {
                throw new ZenjectException("Circular dependency: " + string.Join(" -> ", _building.Append(concrete)));
            }
            object instance;
            _building.Add(concrete);
            try
            {
                ConstructorInfo[] constructors = concrete.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                ConstructorInfo constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                    ?? constructors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
                instance = constructor == null
                    ? Activator.CreateInstance(concrete)
                    : constructor.Invoke(ResolveParameters(constructor, concrete, args));
                created?.Invoke(instance);
            }
            finally
            {
                _building.Remove(concrete);
            }
            InjectMembers(instance, args);
            return instance;
        }

        public TContract InstantiateComponent<TContract>(GameObject gameObject) where TContract : Component
        {
            TContract component = gameObject.AddComponent<TContract>();
            Inject(component);
            return component;
        }

        public GameObject InstantiatePrefab(Object prefab)
        {
            return InstantiatePrefab(prefab, null, null);
        }

        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform)
        {
            return InstantiatePrefab(prefab, parentTransform, null);
        }

        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            return InstantiatePrefab(prefab, parentTransform, (position, rotation));
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform)
        {
            return InstantiatePrefab(prefab, parentTransform, null).GetComponentInChildren<T>(true);
        }

        public T InstantiatePrefabForComponent<T>(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            return InstantiatePrefab(prefab, parentTransform, (position, rotation)).GetComponentInChildren<T>(true);
        }

        /// <summary>Clones the prefab while it is inactive, injects every MonoBehaviour in the clone, then activates it (so Awake sees the injected members).</summary>
        private GameObject InstantiatePrefab(Object prefab, Transform parent, (Vector3 position, Quaternion rotation)? pose)
        {
            GameObject source = prefab as GameObject ?? ((Component)prefab).gameObject;
            bool wasActive = source.activeSelf;
            source.SetActive(false);
            GameObject clone;
            try
            {
                clone = pose.HasValue
                    ? Object.Instantiate(source, pose.Value.position, pose.Value.rotation, parent)
                    : Object.Instantiate(source, parent);
            }
            finally
            {
                source.SetActive(wasActive);
            }
            InjectGameObject(clone);
            clone.SetActive(wasActive);
            return Kept(clone);
        }

        public GameObject CreateEmptyGameObject(string name)
        {
            return Kept(new GameObject(name));
        }

        // As under Zenject's project context: a root object the first (shell) container makes outlives Single scene loads.
        private GameObject Kept(GameObject made)
        {
            if (made.transform.parent == null && this == SceneContext.FirstContainer())
            {
                Object.DontDestroyOnLoad(made);
            }
            return made;
        }

        // ---- Inject ----

        public void Inject(object injectable)
        {
            InjectMembers(injectable, new List<KeyValuePair<Type, object>>());
        }

        internal void InjectGameObject(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (behaviour is ZenAutoInjecter autoInjecter)
                {
                    autoInjecter.Injected = true;
                }
                Inject(behaviour);
            }
        }

        /// <summary>[Inject] fields and properties, then [Inject] methods; base classes first, private members included.</summary>
        private void InjectMembers(object injectable, List<KeyValuePair<Type, object>> args)
        {
            Type type = injectable.GetType();
            List<Type> hierarchy = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                hierarchy.Insert(0, t);
            }
            foreach (Type t in hierarchy)
            {
                foreach (FieldInfo field in t.GetFields(DeclaredMembers).Where(f => f.IsDefined(typeof(InjectAttribute))))
                {
                    field.SetValue(injectable, Resolve(field.FieldType, type, args, false, null));
                }
                foreach (PropertyInfo property in t.GetProperties(DeclaredMembers).Where(p => p.IsDefined(typeof(InjectAttribute))))
                {
                    object value = Resolve(property.PropertyType, type, args, false, null);
                    MethodInfo setter = property.GetSetMethod(true);
                    if (setter != null)
                    {
                        setter.Invoke(injectable, new[] { value });
                    }
                    else
                    {
                        t.GetField("<" + property.Name + ">k__BackingField", DeclaredMembers).SetValue(injectable, value);
                    }
                }
            }
            foreach (Type t in hierarchy)
            {
                foreach (MethodInfo method in t.GetMethods(DeclaredMembers).Where(m => m.IsDefined(typeof(InjectAttribute))))
                {
                    method.Invoke(injectable, ResolveParameters(method, type, args));
                }
            }
        }

        private object[] ResolveParameters(MethodBase method, Type asker, List<KeyValuePair<Type, object>> args)
        {
            return method.GetParameters()
                .Select(p => Resolve(p.ParameterType, asker, args, p.HasDefaultValue, p.HasDefaultValue ? p.DefaultValue : null))
                .ToArray();
        }

        // ---- Install end, queued injection, dispose (called by the contexts) ----

        internal void QueueForInjectWhileInstalling(object instance)
        {
            if (!_rootsResolved && instance != null && !_injectQueue.Any(o => ReferenceEquals(o, instance)))
            {
                _injectQueue.Add(instance);
            }
        }

        private void InjectIfQueued(object instance)
        {
            int index = _injectQueue.FindIndex(o => ReferenceEquals(o, instance));
            if (index >= 0)
            {
                _injectQueue.RemoveAt(index);
                Inject(instance);
            }
        }

        internal void OnNonLazy(BindInfo info)
        {
            if (_rootsResolved)
            {
                ResolveNonLazy(info);
            }
        }

        private void ResolveNonLazy(BindInfo info)
        {
            foreach (Type contract in info.Contracts.Select(c => info.Concrete ?? c).Distinct())
            {
                Provide(info, contract);
            }
        }

        /// <summary>Ends the install: injects the queued objects (bound instances, scene objects), then creates the NonLazy bindings.</summary>
        internal void ResolveRoots()
        {
            while (_injectQueue.Count > 0)
            {
                InjectIfQueued(_injectQueue[0]);
            }
            _rootsResolved = true;
            foreach (BindInfo info in _bindings.Where(b => b.NonLazy).ToList())
            {
                ResolveNonLazy(info);
            }
        }

        /// <summary>Disposes what was made or given for the bindings that include IDisposable, last binding first.</summary>
        internal void Dispose()
        {
            var disposed = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (BindInfo info in Enumerable.Reverse(_bindings).Where(b => b.Contracts.Contains(typeof(IDisposable))).ToList())
            {
                IEnumerable<object> made = info.HasInstance ? new[] { info.Instance } : info.Singles.Values;
                foreach (IDisposable disposable in made.OfType<IDisposable>().ToList())
                {
                    if (disposed.Add(disposable))
                    {
                        disposable.Dispose();
                    }
                }
            }
        }
    }
}
