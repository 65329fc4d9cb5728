using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    /// <summary>
    /// Helpers for random vectors, vectors with one component replaced, and rotations.
    /// </summary>
    public static class VectorUtilities
    {
        /// <summary>
        /// To find a random point that lies within the given unity bounds, this method simply uses MathUtilities.GetRandom to
        /// find a random number to be each of the x, y, z components between each of the minimum and maximum axis bounds,
        /// x, y, and z- respectively, with our exclusive max division semantics, where we are choosing a random number
        /// between inclusive x min and exclusive x max, for example.
        /// </summary>
        /// <param name="bounds">The Unity bounds to select a random contained point from.</param>
        /// <returns>
        /// Returns a Vector3 point that is a random position within the given Unity bounds, as outlined in the
        /// description.
        /// </returns>
        public static Vector3 GetRandomContainedPoint(this Bounds bounds)
        {
            // Each axis is drawn on its own, so the point is uniform within the box. A zero-size
            // axis gives its centre value, provided GetRandom returns the minimum when both ends
            // are equal.
            float randX = MathUtilities.GetRandom(bounds.min.x, bounds.max.x);
            float randY = MathUtilities.GetRandom(bounds.min.y, bounds.max.y);
            float randZ = MathUtilities.GetRandom(bounds.min.z, bounds.max.z);

            return new Vector3(randX, randY, randZ);
        }
        /// <summary>
        /// Draws each component independently between the matching components of the two vectors,
        /// with the same bounds semantics as MathUtilities.GetRandom.
        /// </summary>
        public static Vector3 GetRandom(Vector3 inclusiveMin, Vector3 exclusiveMax)
        {
            float xComponent = MathUtilities.GetRandom(inclusiveMin.x, exclusiveMax.x);
            float yComponent = MathUtilities.GetRandom(inclusiveMin.y, exclusiveMax.y);
            float zComponent = MathUtilities.GetRandom(inclusiveMin.z, exclusiveMax.z);

            return new Vector3(xComponent, yComponent, zComponent);
        }

        /// <summary>
        /// Return a copy of this vector with a new x-value.
        /// </summary>
        /// <param name="value">The new x-value of the returned vector copy</param>
        public static Vector3 WithX(this Vector3 source, float value)
        {
            return new Vector3(value, source.y, source.z);
        }

        /// <summary>
        /// Return a copy of this vector with a new y-value.
        /// </summary>
        /// <param name="value">The new y-value of the returned vector copy</param>
        public static Vector3 WithY(this Vector3 source, float value)
        {
            return new Vector3(source.x, value, source.z);
        }

        /// <summary>
        /// Return a copy of this vector with a new z-value.
        /// </summary>
        /// <param name="value">The new z-value of the returned vector copy</param>
        public static Vector3 WithZ(this Vector3 source, float value)
        {
            return new Vector3(source.x, source.y, value);
        }

        /// <summary>
        /// Returns a Quaternion with the +X vector pointing in the direction specified is built, rather than the usual
        /// +Z vector pointing at that direction.
        /// For example, if we wanted the capsule character to face in the given VECTOR direction of
        /// travel, we can use:
        ///     transform.localRotation = VectorUtilities.RotationWithXLookingAt(unitDirection: DIRECTION, localUpDirection: Vector3.up);
        /// </summary>
        /// <param name="unitDirection">The direction for the +X vector to point toward.</param>
        /// <param name="localUpDirection">The direction to be the resulting +Y direction in the resulting rotation.</param>
        public static Quaternion RotationWithXLookingAt(Vector3 unitDirection, Vector3 localUpDirection)
        {
            // LookRotation aims +Z along the direction. The extra -90° turn about Y then maps local
            // +X onto the direction, applying the yaw in local space. Example: unitDirection
            // (1,0,0) with up Vector3.up gives no net turn, which leaves +X at (1,0,0),
            // along the direction.
            return Quaternion.LookRotation(unitDirection, localUpDirection) * Quaternion.Euler(new Vector3(0, -90, 0));
        }
    }
}
