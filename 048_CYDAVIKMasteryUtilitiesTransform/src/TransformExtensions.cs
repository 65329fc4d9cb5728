/*
 * Extension methods for walking a Unity Transform hierarchy: collecting direct children, resolving
 * slash-separated paths one segment at a time through GetImmediateChild, and applying a layer to a
 * whole subtree. Path resolution is the only part with special rules, since empty and ".."
 * segments move within the hierarchy instead of naming a child. No state is kept between calls
 * beyond the two constants used for parsing paths.
 */
namespace CYDAVIK.MasteryUtilities.TransformExtensions
{
    using System.Collections.Generic;
    using UnityEngine;

    public static partial class TransformExtensions
    {
        /// <summary>
        /// Path segment that moves up to the parent instead of naming a child.
        /// </summary>
        private const string _hierarchyMoveUpPath = "..";

        private static readonly char[] _pathSeparatorCharArray = new[] { '/' };

        public static List<Transform> GetChildren(this Transform transform, string childNamePrefix)
        {
            var children = new List<Transform>();
            // Only direct children are checked, in sibling order, and the count is read once up
            // front.
            for (int count = transform.childCount, i = 0; i < count; i++)
            {
                var child = transform.GetChild(i);
                // The prefix match is case-sensitive, so the prefix "Slot" keeps "Slot1" but not
                // "slot1".
                if (child != null && child.name.StartsWith(childNamePrefix))
                {
                    children.Add(child);
                }
            }

            return children;
        }

        public static Transform[] GetChildren(this Transform transform)
        {
            var chiren = new Transform[transform.childCount];
            for (var i = 0; i < transform.childCount; ++i)
            {
                chiren[i] = transform.GetChild(i);
            }

            return chiren;
        }

        public static bool TryGetReference<T>(this Transform transform, out T obj, string path = null)
            where T : Object
        {
            obj = GetReference<T>(transform, path, false);
            // Returns true only when the found reference is non-null, and obj is assigned in both
            // cases.
            return obj != null;
        }

        /// <summary>
        /// Similar to Find(string path), but supports relative hierarchy movement (../)
        /// and inactive transforms.
        /// </summary>
        /// <param name="transform">Parent transform</param>
        /// <param name="path">Path to the target transform</param>
        /// <returns><see cref="Transform"/> instance within hierarchy relative to the parent transform or null</returns>
        public static Transform FindInactiveByPath(this Transform transform, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // Empty segments are kept, so "a//b" or a leading "/" stays on the current transform,
            // and "a/" resolves to a.
            var names = path.Split(_pathSeparatorCharArray);
            var currentTransform = transform;
            for (var i = 0; i < names.Length; i++)
            {
                // Each segment starts from the transform reached so far; from Hand, "../Weapon"
                // goes to Hand's parent, then to that parent's child named Weapon.
                currentTransform = GetImmediateChild(currentTransform, names[i]);
                if (currentTransform == null)
                {
                    break;
                }

                // A result is returned only after the last segment resolves; a missing segment
                // breaks out of the loop and the method returns null.
                if (i == (names.Length - 1))
                {
                    return currentTransform;
                }
            }

            return null;
        }

        /// <returns>
        /// Immediate child with the given name
        /// including an empty string for immediate transform
        /// and ".." string for the parent transform or null
        /// if such child does not exist.
        /// </returns>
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

            // Names must match exactly and are case-sensitive; if siblings share a name, the one
            // with the lowest index wins.
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (child.name.Equals(childName))
                {
                    return child;
                }
            }

            return null;
        }

        public static void SetLayersRecursively(this GameObject gameObject, int newLayer)
        {
            // Depth-first: this object's layer is set before its children's, and inactive children
            // are included.
            gameObject.layer = newLayer;
            var transform = gameObject.transform;
            for (var i = 0; i < transform.childCount; ++i)
            {
                SetLayersRecursively(transform.GetChild(i).gameObject, newLayer);
            }
        }

        public static void SetLayersRecursively(this Transform transform, int newLayer)
        {
            // Same walk as the GameObject overload, but it starts from the Transform.
            transform.gameObject.layer = newLayer;
            int childrenCount = transform.childCount;
            for (var i = 0; i < childrenCount; ++i)
            {
                SetLayersRecursively(transform.GetChild(i), newLayer);
            }
        }
    }
}
