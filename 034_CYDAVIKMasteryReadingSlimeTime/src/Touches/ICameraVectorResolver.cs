/*
 * Declares how screen points and rays are tested against camera geometry; the projection returns a
 * bool paired with a Vector3.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Touches
{
    internal interface ICameraVectorResolver
    {
        KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane);

        bool IsRayIntersectingBounds(Ray ray, Bounds bounds);
    }
}
