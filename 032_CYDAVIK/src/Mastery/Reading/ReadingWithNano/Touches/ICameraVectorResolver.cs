/*
 * Declares camera math helpers: projecting a screen point onto a plane, paired with a success
 * flag, and testing a ray against bounds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Touches
{
  internal interface ICameraVectorResolver
  {
    KeyValuePair<bool, Vector3> GetScreenPointProjectionOnPlane(Camera camera, Vector3 screenPoint, Plane plane);

    bool IsRayIntersectingBounds(Ray ray, Bounds bounds);
  }
}
