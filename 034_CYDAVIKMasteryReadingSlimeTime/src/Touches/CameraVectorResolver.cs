/*
 * Turns screen points and rays into world hits using Unity's camera and geometry calls. A screen
 * point becomes a ray through ScreenPointToRay, and that ray is then tested against a Plane or a
 * Bounds. The plane methods return a pair whose Key says whether there was a hit and whose Value
 * holds the point.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Touches
{
    internal class CameraVectorResolver : ICameraVectorResolver
    {
        [Inject] private ILogService _logService;

        public KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane)
        {
            var screenPointRay = camera.ScreenPointToRay(screenPoint);
            return GetRayIntersectionOnPlane(screenPointRay, plane);
        }

        public KeyValuePair<bool, Vector3> GetRayIntersectionOnPlane(Ray ray, Plane plane)
        {
            // Plane.Raycast returns false when the ray is parallel to the plane or the plane lies
            // behind the ray's origin.
            if (plane.Raycast(ray, out var dist))
            {
                return new KeyValuePair<bool, Vector3>(true, ray.GetPoint(dist));
            }

            // On a miss, Value is Vector3.zero, which is also a valid point, so callers must check
            // Key first.
            return new KeyValuePair<bool, Vector3>(false, Vector3.zero);
        }

        public bool IsScreenPointProjectionOnBounds(Camera camera, Vector3 screenPoint, Bounds bounds)
        {
            var screenPointRay = camera.ScreenPointToRay(screenPoint);
            return IsRayIntersectingBounds(screenPointRay, bounds);
        }

        public bool IsRayIntersectingBounds(Ray ray, Bounds bounds)
        {
            return bounds.IntersectRay(ray);
        }
    }
}
