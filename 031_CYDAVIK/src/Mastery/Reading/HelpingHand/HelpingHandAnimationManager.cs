/*
 * Drives a hand model's Animator so it acts out touch gestures. PlayGesture first restores normal
 * playback speed and then raises the Animator parameter for the chosen gesture. StopGestures
 * lowers every boolean gesture flag. Pause and Resume freeze or restore playback by changing the
 * Animator speed, not its parameters. Parameter names are hashed once into static fields, so no
 * call does a string lookup.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.HelpingHand
{
    public class HelpingHandAnimationManager : MonoBehaviour
    {
        public enum Gesture {
            Drag, Pan, Pinch, Point, Scroll, Swipe, Tap
        }
        
        [SerializeField]
        private Renderer _renderer;
        [SerializeField]
        private Animator _animator;

        /// <summary>
        /// The hashes are computed once per type. Each string must match a parameter name in the
        /// Animator controller, or SetTrigger and SetBool act on a parameter the controller does
        /// not have.
        /// </summary>
        private readonly static int _dragTrigger   = Animator.StringToHash("Drag");
        private readonly static int _isDragging    = Animator.StringToHash("IsDragging");
        private readonly static int _isPanning     = Animator.StringToHash("IsPanning");
        private readonly static int _isPinching    = Animator.StringToHash("IsPinching");
        private readonly static int _isPointing    = Animator.StringToHash("IsPointing");
        private readonly static int _isScrolling   = Animator.StringToHash("IsScrolling");
        private readonly static int _isSwiping     = Animator.StringToHash("IsSwiping");
        private readonly static int _isTapping     = Animator.StringToHash("IsTapping");

        void OnEnable()
        {
            // This only logs a missing Animator. The component stays enabled, and no field is
            // changed.
            if (!_animator) Debug.LogErrorFormat(gameObject, "{0} component not found on {1}", nameof(Animator), gameObject.name);
        }

        void Update()
        {
            
        }

        public void PlayGesture(Gesture gesture)
        {
            // Resume runs first so that a gesture requested while paused plays at speed 1 instead
            // of staying frozen on its current frame.
            Resume();
            switch (gesture)
            {
                case Gesture.Drag:
                    // Drag fires a one-shot trigger as well as setting its held flag. It is the
                    // only gesture here that does both.
                    _animator.SetTrigger(_dragTrigger);
                    _animator.SetBool(_isDragging, true);
                    break;
                case Gesture.Pan:
                    _animator.SetBool(_isPanning, true);
                    break;
                case Gesture.Pinch:
                    _animator.SetBool(_isPinching, true);
                    break;
                case Gesture.Point:
                    _animator.SetBool(_isPointing, true);
                    break;
                case Gesture.Scroll:
                    _animator.SetBool(_isScrolling, true);
                    break;
                case Gesture.Swipe:
                    _animator.SetBool(_isSwiping, true);
                    break;
                case Gesture.Tap:
                    _animator.SetBool(_isTapping, true);
                    break;
            }
        }

        public void StopGestures()
        {
            // The guard lets this be called when no Animator is assigned. All seven flags are
            // cleared no matter which one was set.
            if (_animator != null)
            {
                _animator.SetBool(_isDragging, false);
                _animator.SetBool(_isPanning, false);
                _animator.SetBool(_isPinching, false);
                _animator.SetBool(_isPointing, false);
                _animator.SetBool(_isScrolling, false);
                _animator.SetBool(_isSwiping, false);
                _animator.SetBool(_isTapping, false);
            }
        }

        public void Pause()
        {
            // Speed 0 holds the Animator on its current frame and leaves every parameter
            // unchanged, so Resume continues from the same pose.
            _animator.speed = 0f;
        }

        public void Resume()
        {
            _animator.speed = 1f;
        }
    }
}
