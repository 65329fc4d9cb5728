/*
 * MonoBehaviour that exposes two Transforms assigned in the Unity Inspector through read-only
 * properties; nothing here moves a camera.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GameWorld
{
    using UnityEngine;

    public class CameraPositions : MonoBehaviour
    {
        #region Members

        [SerializeField] private Transform _mainArea;
        [SerializeField] private Transform _endArea;

        public Transform MainAreaTransform => _mainArea;
        public Transform EndAreaTransform => _endArea;

        #endregion Members
    }
}
