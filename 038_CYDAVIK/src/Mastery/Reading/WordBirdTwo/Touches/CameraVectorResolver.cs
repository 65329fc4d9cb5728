/*
 * Converts screen points and rays into hits against a plane or a bounding box. The screen-point
 * methods build a ray from the camera and then defer to the ray methods. Plane results come as a
 * pair: Key says whether the ray hit, and Value is the hit point or Vector3.zero on a miss, so Key
 * must be checked before the point is used.
 */
using System.Collections.Generic;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;
using ILogService = CYDAVIK.LogServices.Interfaces.V1.Interfaces.ILogService;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Touches
{
	internal class CameraVectorResolver : ICameraVectorResolver
	{
		[Inject]
		ILogService _logService;

		public KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane( Camera camera, Vector3 screenPoint, Plane plane )
		{
			var ray = camera.ScreenPointToRay( screenPoint );
			return GetRayIntersectionOnPlane( ray, plane );
		}

		public KeyValuePair<bool, Vector3> GetRayIntersectionOnPlane( Ray ray, Plane plane )
		{
			float enter;
			// Plane.Raycast returns false when the ray runs parallel to the plane or points away
			// from it.
			if( plane.Raycast( ray, out enter ) ) {
				return new KeyValuePair<bool, Vector3>( true, ray.GetPoint( enter ) );
			}

			return new KeyValuePair<bool, Vector3>( false, Vector3.zero );
		}

		public bool IsScreenPointProjectionOnBounds( Camera camera, Vector3 screenPoint, Bounds bounds )
		{
			var ray = camera.ScreenPointToRay( screenPoint );
			return IsRayIntersectingBounds( ray, bounds );
		}

		public bool IsRayIntersectingBounds( Ray ray, Bounds bounds )
		{
			return bounds.IntersectRay( ray );
		}
	}
}
