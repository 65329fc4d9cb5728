using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.Touches
{
    /// <summary>
    /// Casts camera rays against planes and bounds, e.g. to move a dragged tile on its plane.
    /// </summary>
    internal class CameraVectorResolver : ICameraVectorResolver
    {
        public KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane)
        {
            Ray ray = camera.ScreenPointToRay(screenPoint);

            if (plane.Raycast(ray, out float distance))
            {
                return new KeyValuePair<bool, Vector3>(true, ray.GetPoint(distance));
            }

            return new KeyValuePair<bool, Vector3>(false, Vector3.zero);
        }

        public bool IsRayIntersectingBounds(Ray ray, Bounds bounds)
        {
            return bounds.IntersectRay(ray);
        }
    }
}
