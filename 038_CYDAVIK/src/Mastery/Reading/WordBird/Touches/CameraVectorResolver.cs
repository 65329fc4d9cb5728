using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Touches
{
	/// <summary>
	/// Turns screen touches into world positions by casting camera rays against planes or bounds.
	/// </summary>
	internal class CameraVectorResolver : ICameraVectorResolver
	{
        [Inject]
        private ILogService _logService;
        
        /// <summary>
        /// Gets the screen point projection on a specified 3d plane.
        /// </summary>
        /// <param name="camera">The camera to derive the projection from</param>
        /// <param name="screenPoint">The Vector3 mapped to the screen that should be 
        /// translated to world space</param>
        /// <param name="plane">The 3D plane to detect ray intersection along.</param>
        public KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(
            Camera camera, 
            Vector3 screenPoint, 
            Plane plane){

            // Screen point x and y are in pixels; z is ignored by ScreenPointToRay.
            Ray ray = camera.ScreenPointToRay(screenPoint);
            return GetRayIntersectionOnPlane(ray, plane);
        }

        /// <summary>
        /// Gets the ray intersection on a plane.
        /// </summary>
        /// <param name="ray">The ray to check for intersection</param>
        /// <param name="plane">The plane to check for ray intersection</param>
        /// <returns>The key value pair: whether the ray intersects the plane, 
        /// and the position where the ray meets the plane (if not, will be a Vector3.Zero value)</returns>
        public KeyValuePair<bool, Vector3> GetRayIntersectionOnPlane(Ray ray, Plane plane){

            float intersectionDistance;
            // Raycast fails when the ray is parallel to the plane or the plane lies behind the ray
            // origin.
            if( plane.Raycast(ray, out intersectionDistance) ){

                Vector3 hitPosition = ray.GetPoint(intersectionDistance);
                return new KeyValuePair<bool, Vector3>(true, hitPosition);
            }
            // A miss returns the zero vector, which is also a valid point, so callers must check
            // the bool key.
            return new KeyValuePair<bool, Vector3>(false, Vector3.zero);
        }

        /// <summary>
        /// Determines whether a specified screen point is intersecting a 3d bounds when using 
        /// the camera to translate the point onto the 3d plane.
        /// </summary>
        /// <returns><c>true</c> if this instance is screen point projection on bounds the specified camera 
        /// screenPoint bounds; otherwise, <c>false</c>.</returns>
        /// <param name="camera">Camera to map the screen point onto the 3D bounds</param>
        /// <param name="screenPoint">Screen point.</param>
        /// <param name="bounds">Bounds.</param>
        public bool IsScreenPointProjectionOnBounds(
            Camera camera,
            Vector3 screenPoint,
            Bounds bounds){
            
            Ray ray = camera.ScreenPointToRay(screenPoint);
            return IsRayIntersectingBounds(ray, bounds);
        }

        /// <summary>
        /// Determines whether a specified ray is intersecting the 3d bounds.
        /// </summary>
        /// <param name="ray">Ray.</param>
        /// <param name="bounds">Bounds.</param>
        public bool IsRayIntersectingBounds(Ray ray, Bounds bounds){
            // A hit is reported even when the ray origin lies inside the bounds.
            return bounds.IntersectRay(ray);
        }
	}
}
