/*
 * Helpers over Unity's ray tests: projecting a screen point through a camera onto a plane, and
 * testing a ray against an axis-aligned box.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Touches
{
    /// <summary>
    /// Casts screen points from a camera onto planes and bounds.
    /// </summary>
    internal class CameraVectorResolver : ICameraVectorResolver
    {
        public KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane)
        {
            var ray = camera.ScreenPointToRay(screenPoint);
            // Plane.Raycast returns false when the ray is parallel to the plane or the hit lies
            // behind the camera. In that case Key is false and Value is zero, so callers must
            // check Key.
            return plane.Raycast(ray, out var distance)
                ? new KeyValuePair<bool, Vector3>(true, ray.GetPoint(distance))
                : new KeyValuePair<bool, Vector3>(false, Vector3.zero);
        }

        public bool IsRayIntersectingBounds(Ray ray, Bounds bounds)
        {
            return bounds.IntersectRay(ray);
        }
    }
}
