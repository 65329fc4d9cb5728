/*
 * Fills a view's [InjectReference] fields and properties by looking up objects under a root
 * GameObject, then hands the view and root to each registered middleware in registration order.
 * The member's declared type decides what is stored: the GameObject itself, a component of that
 * type, or a newly added UnityLifeCycleComponent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.SpruceMVC.Unity.Core.Injection
{
    public class UnityViewInjector : IUnityViewInjector
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly List<IUnityViewInjectorMiddleware> _middlewares = new List<IUnityViewInjectorMiddleware>();

        public void RegisterMiddleware(IUnityViewInjectorMiddleware middleware)
        {
            _middlewares.Add(middleware);
        }

        /// <summary>
        /// A path that names no object leaves the member as it was.
        /// </summary>
        public void Inject(IView view, GameObject root)
        {
            // Walks from the view's own class to its bases; with DeclaredOnly each level yields
            // just its own members, so inherited private members are each reached once.
            for (var type = view.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Members))
                {
                    var reference = field.GetCustomAttribute<InjectReferenceAttribute>();
                    // Members without the attribute give null and are skipped, so their existing
                    // values stay.
                    var value = reference == null ? null : Find(root, reference.Path, field.FieldType);
                    if (value != null)
                    {
                        field.SetValue(view, value);
                    }
                }
                foreach (var property in type.GetProperties(Members))
                {
                    var reference = property.GetCustomAttribute<InjectReferenceAttribute>();
                    var value = reference == null ? null : Find(root, reference.Path, property.PropertyType);
                    if (value != null)
                    {
                        property.SetValue(view, value);
                    }
                }
            }
            // Middlewares run only after every attribute member is set, so they can read those
            // members.
            foreach (var middleware in _middlewares)
            {
                middleware.Inject(view, root);
            }
        }

        private static object Find(GameObject root, string path, Type type)
        {
            // A null or empty path means the root itself; otherwise Transform.Find follows a child
            // path such as "Panel/Title" and returns null when nothing has that path.
            var target = string.IsNullOrEmpty(path) ? root.transform : root.transform.Find(path);
            if (target == null)
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                return target.gameObject;
            }
            // A view that listens to its object's life cycle gets the component that reports it.
            if (type == typeof(IUnityLifeCycleComponent) && target.GetComponent(type) == null)
            {
                return target.gameObject.AddComponent<UnityLifeCycleComponent>();
            }
            return target.GetComponent(type);
        }
    }
}
