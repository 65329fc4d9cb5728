// Stand-in for UnityEngine.Transform.Rotate(Vector3 axis, float angle): turns the object by angle degrees about an axis in its own space.
namespace UnityEngine
{
    public static class TransformRotateAxisAdditions
    {
        public static void Rotate(this Transform transform, Vector3 axis, float angle)
        {
            transform.localRotation = transform.localRotation * Quaternion.AngleAxis(angle, axis);
        }
    }
}
