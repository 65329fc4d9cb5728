/*
 * Turns camera screen points into rays with Camera.ScreenPointToRay. It then finds where a ray
 * meets a plane, using Plane.Raycast, or checks whether it crosses a bounds, using
 * Bounds.IntersectRay.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Touches
{
    internal class CameraVectorResolver: ICameraVectorResolver
    {
        [Inject] private ILogService _logService;
        
        public KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint,
            Plane plane)
        {
            var ray = camera.ScreenPointToRay(screenPoint);

            return GetRayIntersectionOnPlane(ray, plane);
        }
        
        public KeyValuePair<bool, Vector3> GetRayIntersectionOnPlane(Ray ray, Plane plane)
        {
            // Plane.Raycast returns false when the ray is parallel to the plane or points away
            // from it. The pair is then (false, Vector3.zero), so callers must check Key before
            // using Value, because zero is also a valid hit point.
            if (plane.Raycast(ray, out var distance))
            {
                return new KeyValuePair<bool, Vector3>(true, ray.GetPoint(distance));
            }

            return new KeyValuePair<bool, Vector3>(false, Vector3.zero);
        }
        
        public bool IsScreenPointProjectionOnBounds(Camera camera, Vector3 screenPoint, Bounds bounds)
        {
            var ray = camera.ScreenPointToRay(screenPoint);

            return IsRayIntersectingBounds(ray, bounds);
        }
        
        /// <summary>
        /// The screen-point overload builds its ray and delegates here, so both checks share the
        /// same Bounds.IntersectRay test.
        /// </summary>
        public bool IsRayIntersectingBounds(Ray ray, Bounds bounds)
        {
            return bounds.IntersectRay(ray);
        }
    }
}
