/*
 * Snaps a camera to one of two anchor transforms, copying both position and rotation in a single
 * step with no tween, so the camera lands exactly on the chosen anchor.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay
{
    public class CameraController : MonoBehaviour
    {
        [SerializeField] private Transform _cameraTransform;
        [SerializeField] private Transform _defaultPosition;
        [SerializeField] private Transform _cardPosition;

        public void SetPosition(Position position)
        {
            // A value outside the two enum cases matches no branch and leaves the camera where it
            // is.
            switch (position)
            {
                case Position.Default:
                    _cameraTransform.position = _defaultPosition.position;
                    _cameraTransform.rotation = _defaultPosition.rotation;
                    break;
                case Position.Card:
                    _cameraTransform.position = _cardPosition.position;
                    _cameraTransform.rotation = _cardPosition.rotation;
                    break;
            }
        }

        public enum Position
        {
            Default,
            Card
        }
    }
}
