using System;

namespace CYDAVIK.KrakenIoc.Core.V1.Interfaces
{
    /// <summary>
    /// One binding being set up: what it creates, how long the result lives, under which category.
    /// </summary>
    public interface IBinding
    {
        IBinding To<T>();
        IBinding To(Type type);
        IBinding AsSingleton();
        IBinding AsTransient();
        IBinding WithCategory(object category);
        IBinding FromFactoryMethod(Func<IInjectContext, object> factoryMethod);
    }
}
