// Stand-in for Zenject's [Inject] attribute, ZenjectException, IFactory and ModestTree's TypeExtensions, written from the app's calls.
using System;
using System.Collections.Generic;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    public interface IFactory<TParam1, TValue>
    {
        TValue Create(TParam1 param);
    }
}

namespace ModestTree
{
    public static class TypeExtensions
    {
        /// <summary>The base types of the type, nearest first.</summary>
        public static IEnumerable<Type> GetParentTypes(this Type type)
        {
            for (Type parent = type.BaseType; parent != null; parent = parent.BaseType)
            {
                yield return parent;
            }
        }
    }
}
