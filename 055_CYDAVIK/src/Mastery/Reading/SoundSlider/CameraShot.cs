/*
 * Pairs a camera position with a rotation vector so one camera shot can be stored and passed as a
 * single value.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal struct CameraShot
    {
        public Vector3 Position;
        public Vector3 Rotation;

        public CameraShot(Vector3 position, Vector3 rotation)
        {
            Position = position;
            Rotation = rotation;
        }
    }
}
