using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.KrakenIoc.Core.V1
{
    /// <summary>
    /// Bindings per type and category. Resolving builds the target through its constructor with
    /// the most parameters (each resolved in turn) and then fills its [Inject] members. The
    /// container supplies itself for IContainer and its injector for IInjector unless they are
    /// bound.
    /// </summary>
    public class Container : IContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The latest binding for a type and category wins.
        private readonly List<Binding> _bindings = new List<Binding>();
        private IContainer _parent;

        public Container()
        {
            Injector = new Injector(this);
        }

        public IInjector Injector { get; set; }

        public IBinding Bind<T>()
        {
            return Add(new Binding(this, typeof(T)));
        }

        public IBinding Bind<T>(T instance)
        {
            return Add(new Binding(this, typeof(T), instance));
        }

        private Binding Add(Binding binding)
        {
            _bindings.Add(binding);
            return binding;
        }

        private Binding Find(Type type, object category)
        {
            return _bindings.LastOrDefault(binding => binding.BoundType == type && Equals(binding.Category, category));
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), null, null);
        }

        public object Resolve(Type type)
        {
            return Resolve(type, null, null);
        }

        public T ResolveWithCategory<T>(object category)
        {
            return (T)Resolve(typeof(T), category, null);
        }

        /// <summary>
        /// A binding to a component type resolves to that component on the given object, added when
        /// it has none; other bindings resolve as usual. The component is not injected here.
        /// </summary>
        public T Resolve<T>(GameObject gameObject)
        {
            var type = BoundTypeOf(typeof(T), null);
            if (!typeof(Component).IsAssignableFrom(type))
            {
                return Resolve<T>();
            }
            return (T)(object)(gameObject.GetComponent(type) ?? gameObject.AddComponent(type));
        }

        public bool HasBinding<T>()
        {
            return HasBinding(typeof(T), null);
        }

        public bool HasBindingFor<T>()
        {
            return HasBinding<T>();
        }

        public bool HasBindingForCategory<T>(object category)
        {
            return HasBinding(typeof(T), category);
        }

        private bool HasBinding(Type type, object category)
        {
            return Find(type, category) != null || (_parent as Container)?.HasBinding(type, category) == true;
        }

        /// <summary>
        /// Resolves through this container's binding, else the inherited container's, else the
        /// container itself or its injector; anything else is a missing binding.
        /// </summary>
        internal object Resolve(Type type, object category, IInjectContext context)
        {
            var binding = Find(type, category);
            if (binding != null)
            {
                return binding.GetValue(context);
            }
            // A transient binding of the inherited container is built here, so its members see this container's bindings.
            var inherited = (_parent as Container)?.Lookup(type, category);
            if (inherited != null && inherited.IsTransient)
            {
                return Create(inherited.TargetType, null);
            }
            if (_parent is Container parent && parent.HasBinding(type, category))
            {
                return parent.Resolve(type, category, context);
            }
            if (category == null && type == typeof(IContainer))
            {
                return this;
            }
            if (category == null && type == typeof(IInjector))
            {
                return Injector;
            }
            var name = category == null ? type.FullName : $"{type.FullName} (category {category})";
            throw new InvalidOperationException($"No binding for {name}.");
        }

        internal Binding Lookup(Type type, object category)
        {
            return Find(type, category) ?? (_parent as Container)?.Lookup(type, category);
        }

        /// <summary>
        /// The type a binding builds, for callers in this assembly that must build it themselves
        /// (views are components added to a GameObject).
        /// </summary>
        internal Type BoundTypeOf(Type type, object category)
        {
            var binding = Find(type, category);
            if (binding != null)
            {
                return binding.TargetType;
            }
            if (_parent is Container parent)
            {
                return parent.BoundTypeOf(type, category);
            }
            throw new InvalidOperationException($"No binding for {type.FullName}.");
        }

        public T Instantiate<T>()
        {
            return (T)Create(typeof(T), null);
        }

        /// <summary>
        /// Builds type with constructor injection, hands the new object to created (if any), then
        /// injects its members.
        /// </summary>
        internal object Create(Type type, Action<object> created)
        {
            // A type bound with only a private constructor (a singleton service) is built with that one.
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? type.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
            {
                throw new InvalidOperationException($"{type.FullName} has no constructor to build it with.");
            }
            var context = new InjectContext(type);
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, null, context)).ToArray();
            var instance = constructor.Invoke(arguments);
            created?.Invoke(instance);
            Inject(instance);
            return instance;
        }

        /// <summary>
        /// Fills [Inject] fields, properties and methods, private and inherited ones included, base
        /// class members first.
        /// </summary>
        public void Inject(object target)
        {
            var context = new InjectContext(target.GetType());
            var types = new List<Type>();
            for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                types.Insert(0, type);
            }
            foreach (var type in types)
            {
                foreach (var field in type.GetFields(Members))
                {
                    var inject = field.GetCustomAttribute<InjectAttribute>();
                    if (inject != null)
                    {
                        field.SetValue(target, Resolve(field.FieldType, inject.Category, context));
                    }
                }
                foreach (var property in type.GetProperties(Members))
                {
                    var inject = property.GetCustomAttribute<InjectAttribute>();
                    if (inject != null)
                    {
                        property.SetValue(target, Resolve(property.PropertyType, inject.Category, context));
                    }
                }
                foreach (var method in type.GetMethods(Members))
                {
                    if (method.GetCustomAttribute<InjectAttribute>() != null)
                    {
                        method.Invoke(target, method.GetParameters().Select(p => Resolve(p.ParameterType, null, context)).ToArray());
                    }
                }
            }
        }

        public void Bootstrap<T>() where T : IBootstrap, new()
        {
            Bootstrap(typeof(T));
        }

        public void Bootstrap(Type bootstrapType)
        {
            ((IBootstrap)Create(bootstrapType, null)).SetupBindings(this);
        }

        public void Inherit(IContainer parent)
        {
            _parent = parent;
        }

        public void Dispose()
        {
            _bindings.Clear();
            _parent = null;
        }

        private class InjectContext : IInjectContext
        {
            public InjectContext(Type declaringType)
            {
                DeclaringType = declaringType;
            }

            public Type DeclaringType { get; }
        }
    }
}
