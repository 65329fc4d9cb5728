/*
 * Declares camera math for touch input: a screen point projected onto a plane, returned paired
 * with a bool, and a hit test of a ray against bounds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.Touches
{
    internal interface ICameraVectorResolver
    {
        KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane);
        bool IsRayIntersectingBounds(Ray ray, Bounds bounds);
    }
}
