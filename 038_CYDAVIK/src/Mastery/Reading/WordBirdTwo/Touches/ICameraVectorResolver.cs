/*
 * Declares camera maths helpers: projecting a screen point onto a plane, returned as a bool paired
 * with a point, and testing whether a ray meets some bounds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Touches
{
    internal interface ICameraVectorResolver
    {
        KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane);
        bool IsRayIntersectingBounds(Ray ray, Bounds bounds); 
    }
}
