using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.Touches
{
    /// <summary>
    /// Maps screen input onto world planes and bounds.
    /// </summary>
    internal interface ICameraVectorResolver
    {
        /// <summary>
        /// The key is false when the screen ray misses the plane; the value is then zero.
        /// </summary>
        KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane);
        bool IsRayIntersectingBounds(Ray ray, Bounds bounds);
    }
}
