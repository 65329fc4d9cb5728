/*
 * Extension methods built on camera rays and Unity's RectTransformUtility. They map screen points
 * onto planes and bounds, and convert between screen, world and RectTransform coordinates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    public static class CameraVectorUtilities
    {
        /// <summary>
        /// The key reports whether the ray from the camera through the screen point hits the plane.
        /// The value is the hit point, or Vector3.zero on a miss.
        /// </summary>
        public static KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(this Camera camera,
            Vector3 screenPoint, Plane plane)
        {
            return GetIntersectionOnPlane(camera.ScreenPointToRay(screenPoint), plane);
        }

        /// <summary>
        /// Plane.Raycast gives the distance along the ray, and GetPoint turns it into a position. A
        /// miss, such as a ray parallel to the plane, returns false with Vector3.zero.
        /// </summary>
        public static KeyValuePair<bool, Vector3> GetIntersectionOnPlane(this Ray ray, Plane plane)
        {
            if (plane.Raycast(ray, out var enter))
            {
                return new KeyValuePair<bool, Vector3>(true, ray.GetPoint(enter));
            }

            return new KeyValuePair<bool, Vector3>(false, Vector3.zero);
        }

        public static bool IsScreenPointProjectionOnBounds(this Camera camera, Vector3 screenPoint, Bounds bounds)
        {
            return IsIntersectingBounds(camera.ScreenPointToRay(screenPoint), bounds);
        }

        public static bool IsIntersectingBounds(this Ray ray, Bounds bounds)
        {
            return bounds.IntersectRay(ray);
        }

        /// <summary>
        /// Converts the point to the rect's local space, then adds the rect's localPosition to give
        /// a point in its parent's space. For example, a local hit of (10, -5) on a rect at (100,
        /// 50) returns (110, 45).
        /// </summary>
        public static Vector2 ScreenToRectTransformLocalPoint(this Camera camera, RectTransform rectTransform,
            Vector2 screenPoint)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, camera,
                out var result);
            result = (Vector2) rectTransform.localPosition + result;
            return result;
        }

        /// <summary>
        /// The world point is first projected to screen pixels, dropping its depth, then converted
        /// like any screen point.
        /// </summary>
        public static Vector2 WorldToRectTransformPoint(this Camera camera, RectTransform rectTransform,
            Vector3 worldPoint)
        {
            var screenPoint = camera.WorldToScreenPoint(worldPoint);
            return ScreenToRectTransformLocalPoint(camera, rectTransform, screenPoint);
        }

        public static Vector3 ScreenToRectTransformWorldPoint(this Camera camera, RectTransform rectTransform,
            Vector2 screenPoint)
        {
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, screenPoint, camera,
                out var result);
            return result;
        }
    }
}
