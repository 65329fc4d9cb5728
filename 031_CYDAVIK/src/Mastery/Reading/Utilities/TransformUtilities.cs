using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    /// <summary>
    /// Static, stateless utility methods for accessing and dealing with Transform instances.
    /// </summary>
    public static class TransformUtilities
    {
        /// <summary>
        /// A path segment of ".." steps to the parent, so a path like "../Sibling" reaches a
        /// sibling.
        /// </summary>
        private const string _hierarchyMoveUpPath = "..";
        private const char _pathDelimiter = '/';

        /// <summary>
        /// Traverses the transform hierarchy, returning the first child found at the given path, or null if no such child exists at that path.
        /// Child path: represents the names of GameObjects, along with indicators of the parent-child relationships of the GameObjects within a tree structure.
        /// To indicate a parent-child relationship in the path, a path delimiter, '/', is placed between the GameObject names.
        /// Detailed Example:
        /// This example would locate a child Transform that is a child of a GameObject named: ChildGo2, is a child of a GameObject named ChildGo1, is a child of a GameObject named ParentGo
        /// var child = ParentGo.transform.GetChild("ChildGo1/ChildGo2/TargetChildGo")
        /// </summary>
        /// <param name="transform">Transform to retrieve a child descendant of</param>
        /// <param name="childPath">Child path string, containing the names of the GameObjects, along with a path delimiter indicating the parent-child relationships</param>
        /// <param name="warnIfNotFound">Indicates whether or not to log a warning message if the transform child is not found.</param>
        public static Transform GetChild(this Transform transform, string childPath, bool warnIfNotFound = true)
        {
            // Unity's overloaded == also treats destroyed objects as null here.
            if (transform == null)
            {
                Debug.LogError(nameof(GetChild) + " should not be called on a null Transform.");
                return null;
            }

            if (string.IsNullOrEmpty(childPath))
            {
                Debug.LogError("Child path is blank. " + nameof(GetChild) + " should not be called with an empty child path.");
                return null;
            }

            // Each segment is resolved in order from the previous match. Empty segments come from
            // doubled, leading or trailing slashes; they keep the current transform, so "A//B"
            // resolves like "A/B".
            string[] groTraversalPath = childPath.Split(_pathDelimiter);
            Transform runningChildTransform = transform;
            for (int i = 0; i < groTraversalPath.Length; ++i)
            {
                runningChildTransform = runningChildTransform.GetImmediateChild(groTraversalPath[i]);
                // Stepping above the root (".." at the top) or a name with no match ends the
                // search with null.
                if (runningChildTransform == null)
                {
                    if (warnIfNotFound)
                    {
                        // The warning names the whole path, not the segment that failed to match.
                        Debug.LogWarning("Could not find child at path:" + childPath + " among descendants of transform " + transform.name);
                    }
                    return null;
                }
            }

            return runningChildTransform;
        }

        /// <summary>
        /// Attempts to locate the child Transform of the given parent Transform with the given name.
        /// </summary>
        private static Transform GetImmediateChild(this Transform transform, string childName)
        {
            if (transform == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(childName))
            {
                return transform;
            }

            if (childName.Equals(_hierarchyMoveUpPath))
            {
                return transform.parent;
            }

            for (int i = 0; i < transform.childCount; ++i)
            {
                var runningChildGo = transform.GetChild(i);
                if (runningChildGo.name.Equals(childName))
                {
                    return runningChildGo;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an array of the children transforms of the given Transform
        /// </summary>
        public static Transform[] GetChildren(this Transform transform)
        {
            // This has no null check, so a null transform throws here, unlike GetChild.
            Transform[] children = new Transform[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                children[i] = transform.GetChild(i);
            }

            return children;
        }

        public static GameObject GetChildGameObject(this Transform transform, string childPath, bool warnIfNotFound = true)
        {
            var childTransform = transform.GetChild(childPath, warnIfNotFound);
            return childTransform != null ? childTransform.gameObject : null;
        }

        /// <summary>
        /// Finds the top level component of the given type, <typeparamref name="T"/>.
        /// In order to do this, we traverse the transform hierarchy upwards, starting with the given transform, storing
        /// the most-recent found component, until we're at the highest unchecked transform. We then return the last-
        /// found component.
        /// </summary>
        /// <typeparam name="T">Type of the component to find</typeparam>
        /// <param name="transform">Transform at which to look first for a component of the given type</param>
        public static T GetHighestComponentInHierarchy<T>(this Transform transform) where T : UnityEngine.Component
        {
            var newestComponent = default(T); 
            while (transform != null)
            {
                var newestSubComponent = transform.GetComponent<T>();
                if (newestSubComponent != null)
                {
                    newestComponent = newestSubComponent;
                }
                transform = transform.parent;
            }
            return newestComponent;
        }

        /// <summary>
        /// Extension method to find or add a component based on a type.
        /// </summary>
        /// <typeparam name="T">The type of the Component to find or add.</typeparam>
        /// <param name="transform">The Transform of the GameObject to perform the extension method on.</param>
        /// <returns>The instance of the given Component if found or added successfully, or null if there was an error. (Ex: This addComponent failed.)</returns>
        /// <example>
        ///     myTransform.GetOrAddComponent<RectTransform>();
        /// </example>
        public static T GetOrAddComponent<T>(this Transform transform) where T : UnityEngine.Component
        {
            var component = default(T);
            // ReferenceEquals skips Unity's null override, so a destroyed but non-null transform
            // gets past this check and throws on access. Only a true null returns null.
            if (!ReferenceEquals(transform, null))
            {
                component = transform.GetComponent<T>();

                // check if the reference is null
                // AddComponent will return a reference if a component is already attached
                // see: https://docs.unity3d.com/ScriptReference/GameObject.AddComponent.html
                if (component == null)
                {
                    component = transform.gameObject.AddComponent<T>();
                }
            }

            return component;
        }

        /// <summary>
        /// Traverses the transform hierarchy, looking for a child that is at the given path with the given name and with a Component of type T attached, returning the first such component found, or null if no such Component/child exists at that path.
        /// Child path: represents the names of GameObjects, along with indicators of the parent-child relationships of the GameObjects within a tree structure.
        /// To indicate a parent-child relationship in the path, a path delimiter, '/', is placed between the GameObject names.
        /// Detailed Example:
        /// This example would locate a child GameObject that is a child of a GameObject named: ChildGo2, is a child of a GameObject named ChildGo1, is a child of a GameObject named ParentGo
        /// var child = ParentGo.transform.GetChild("ChildGo1/ChildGo2/TargetChildGo")
        /// </summary>
        /// <typeparam name="T">Type of component to look for attached to the child</typeparam>
        /// <param name="transform">Transform to retrieve a child descendant of</param>
        /// <param name="childPath">Child path string, containing the names of the GameObjects, along with a path delimiter indicating the parent-child relationships</param>
        public static T GetComponentInChild<T>(this Transform transform, string childPath, bool warnIfNotFound = true)  where T : Component
        {
            var child = transform.GetChild(childPath, warnIfNotFound);
            return (child != null) ? (child.GetComponent<T>()) : (null);
        }

        /// <summary>
        /// If the child exists at the childPath and retrieving the component of the given type is successful, then this
        /// method will return the found component. If either the child doesn't exist at the path, or the child doesn't
        /// have a component of the given type attached already, then this method will attempt to add a component of the
        /// given type to the child.
        /// </summary>
        /// <typeparam name="T">The type of the component to retrieve or add to the child.</typeparam>
        /// <param name="childPath">The path at which the child should be at. This is interpreted in the same manner as
        /// GetComponentInChild.</param>
        public static T GetOrAddComponentInChild<T>(this Transform transform, string childPath, bool warnIfNotFound = true) where T : Component
        {
            // When the child path does not resolve, nothing is added and null is returned, even
            // though the summary above says otherwise.
            var child = transform.GetChild(childPath, warnIfNotFound);
            return (child != null) ? (child.GetOrAddComponent<T>()) : default(T);
        }
    }
}
