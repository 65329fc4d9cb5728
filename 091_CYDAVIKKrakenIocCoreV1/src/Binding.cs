/*
 * Holds one container registration: the type asked for, the type to build, an optional category,
 * and how the value is produced. GetValue checks in a fixed order: first a given or cached
 * instance, then a factory method, then a new object from the container per call. A singleton is
 * built once and then kept. To, AsSingleton, AsTransient, WithCategory and FromFactoryMethod
 * change the binding in place and return it, so they chain.
 */
using System;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

namespace CYDAVIK.KrakenIoc.Core.V1
{
    /// <summary>
    /// A binding is transient (a new object per resolve) unless marked singleton or given an
    /// instance.
    /// </summary>
    internal class Binding : IBinding
    {
        private readonly Container _container;
        private object _instance;
        private bool _hasInstance;
        private bool _singleton;
        private Func<IInjectContext, object> _factoryMethod;

        public Binding(Container container, Type boundType)
        {
            _container = container;
            BoundType = boundType;
            TargetType = boundType;
        }

        public Binding(Container container, Type boundType, object instance) : this(container, boundType)
        {
            _instance = instance;
            _hasInstance = true;
        }

        /// <summary>
        /// A singleton counts as not transient even before its first instance exists.
        /// </summary>
        internal bool IsTransient => !_hasInstance && _factoryMethod == null && !_singleton;

        public Type BoundType { get; }
        public Type TargetType { get; private set; }
        public object Category { get; private set; }

        public IBinding To<T>()
        {
            return To(typeof(T));
        }

        public IBinding To(Type type)
        {
            TargetType = type;
            return this;
        }

        public IBinding AsSingleton()
        {
            _singleton = true;
            return this;
        }

        public IBinding AsTransient()
        {
            _singleton = false;
            return this;
        }

        public IBinding WithCategory(object category)
        {
            Category = category;
            return this;
        }

        public IBinding FromFactoryMethod(Func<IInjectContext, object> factoryMethod)
        {
            _factoryMethod = factoryMethod;
            return this;
        }

        public object GetValue(IInjectContext context)
        {
            if (_hasInstance)
            {
                return _instance;
            }
            // A factory method wins over AsSingleton: its result is not kept, so it runs on every
            // resolve.
            if (_factoryMethod != null)
            {
                return _factoryMethod(context);
            }
            if (!_singleton)
            {
                // Nothing is stored here, so each resolve asks the container for a new TargetType
                // object.
                return _container.Create(TargetType, null);
            }
            // Kept before its members are injected, so two singletons can inject each other.
            return _container.Create(TargetType, instance =>
            {
                _instance = instance;
                _hasInstance = true;
            });
        }
    }
}
