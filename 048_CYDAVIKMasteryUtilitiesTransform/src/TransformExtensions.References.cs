namespace CYDAVIK.MasteryUtilities.TransformExtensions
{
    using UnityEngine;

    public static partial class TransformExtensions
    {
        /// <summary>
        /// The object of type T at the path under the transform (the transform itself when the path is empty);
        /// a failed lookup is logged only when logErrors is set, and gives null.
        /// </summary>
        public static T GetReference<T>(this Transform transform, string path, bool logErrors = true)
            where T : Object
        {
            var target = string.IsNullOrEmpty(path) ? transform : transform.FindInactiveByPath(path);
            T reference = null;
            if (target != null)
            {
                reference = typeof(T) == typeof(GameObject) ? target.gameObject as T : target.GetComponent(typeof(T)) as T;
            }

            if (reference == null && logErrors)
            {
                Debug.LogError($"No {typeof(T).Name} at '{path}' under {transform.name}");
            }

            return reference;
        }
    }
}
