/*
 * Projects a screen point onto a plane, pairing a success flag with the point, and tests whether a
 * ray hits bounds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Touches
{
	internal interface ICameraVectorResolver
	{
		KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane);
		bool IsRayIntersectingBounds(Ray ray, Bounds bounds);
	}
}
