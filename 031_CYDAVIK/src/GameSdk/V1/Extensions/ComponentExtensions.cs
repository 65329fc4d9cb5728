/*
 * Extension that reports whether a component's class carries a given attribute, checked by
 * reflection.
 */
using System;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Extensions
{
    public static class ComponentExtensions
    {
        public static bool HasAttribute<TAttribute>(this Component component) where TAttribute : Attribute
        {
            var monoBehaviourType = component.GetType();
            // Uses the runtime type rather than the static type, and inherit true also finds the
            // attribute on base classes.
            var attributes = monoBehaviourType.GetCustomAttributes(typeof(TAttribute), true);
            return attributes.Length > 0;
        }
    }
}
