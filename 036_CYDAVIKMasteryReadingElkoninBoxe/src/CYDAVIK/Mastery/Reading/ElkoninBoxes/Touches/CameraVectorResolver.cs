/*
 * Casts rays from a camera through screen points and tests them against planes with Plane.Raycast
 * and against bounds with Bounds.IntersectRay. Each screen-point method builds its ray with
 * Camera.ScreenPointToRay and hands it to the matching ray method.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.Touches
{
    internal class CameraVectorResolver : ICameraVectorResolver
    {

        #region Fields
        
        //-----------------------------------
        // Backing Variables
        //-----------------------------------
        [Inject]
        private ILogService _logService;

        #endregion

        #region Public
        
        public KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane)
        {
            var ray = camera.ScreenPointToRay(screenPoint);
            return GetRayIntersectionOnPlane(ray, plane);
        }

        /// <summary>
        /// The Key reports whether the ray hit the plane. Plane.Raycast returns false for a ray
        /// parallel to the plane or pointing away from it, and the Value is then Vector3.zero, so
        /// callers must check Key before using the point.
        /// </summary>
        public KeyValuePair<bool, Vector3> GetRayIntersectionOnPlane(Ray ray, Plane plane)
        {
            if (plane.Raycast(ray, out var distance))
            {
                return new(true, ray.GetPoint(distance));
            }
            return new(false, Vector3.zero);
        }

        public bool IsScreenPointProjectionOnBounds(Camera camera, Vector3 screenPoint, Bounds bounds)
        {
            var ray = camera.ScreenPointToRay(screenPoint);
            return IsRayIntersectingBounds(ray,bounds);
        }

        public bool IsRayIntersectingBounds(Ray ray, Bounds bounds)
        {
            return bounds.IntersectRay(ray);
        }

        #endregion
    }
}
