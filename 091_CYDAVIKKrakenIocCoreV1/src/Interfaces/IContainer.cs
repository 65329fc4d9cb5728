using System;
using UnityEngine;

namespace CYDAVIK.KrakenIoc.Core.V1.Interfaces
{
    /// <summary>
    /// Holds bindings from a type (and an optional category) to what resolves it. A container that
    /// inherits another falls back to the other's bindings.
    /// </summary>
    public interface IContainer : IDisposable
    {
        IInjector Injector { get; set; }

        IBinding Bind<T>();
        IBinding Bind<T>(T instance);

        T Resolve<T>();
        object Resolve(Type type);
        T ResolveWithCategory<T>(object category);
        T Resolve<T>(GameObject gameObject);

        bool HasBinding<T>();
        bool HasBindingFor<T>();
        bool HasBindingForCategory<T>(object category);

        T Instantiate<T>();
        void Inject(object target);

        void Bootstrap<T>() where T : IBootstrap, new();
        void Bootstrap(Type bootstrapType);

        void Inherit(IContainer parent);
    }
}
