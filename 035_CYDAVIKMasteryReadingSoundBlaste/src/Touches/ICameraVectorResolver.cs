/*
 * Declares camera helpers: projecting a screen point onto a plane, returned as a bool and vector
 * pair, and a ray-against-bounds test.
 */
using UnityEngine;
using System.Collections.Generic;
namespace CYDAVIK.Mastery.Reading.SoundBlaster.Touches
{
    internal interface ICameraVectorResolver
    {
        KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane);
        bool IsRayIntersectingBounds(Ray ray, Bounds bounds);
    }
}
