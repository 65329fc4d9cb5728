using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.ReadingTaxiToyTheme
{
    /// <summary>
    /// Dropper object/component that animates a taxi buick downward onto a launch ramp.
    /// </summary>
    public class Dropper : MonoBehaviour
    {
        /// <summary>
        /// The trigger named by _triggerName must lead to states tagged "Traverse" and then "End"
        /// on the base layer, or DropAtPosition never returns.
        /// </summary>
        [SerializeField, Tooltip("Animator used to control the dropper animation.")]
        private Animator _animator;

        [SerializeField, Tooltip("Transform that is animated.")]
        private Transform _dropperTransform;

        [SerializeField]
        private string _triggerName;

        [SerializeField]
        private float _dropTime;

        /// <summary>
        /// Shared by every dropper; the controller needs a trigger named "reset" as well.
        /// </summary>
        private static readonly int _ResetTriggerHash = Animator.StringToHash("reset");

        /// <summary>
        /// Set by OnPause but never read here; pausing works only through Animator.speed.
        /// </summary>
        private bool _isPaused;

        public Transform DropperTransform => _dropperTransform;

        /// <summary>
        /// Activate the dropper at pre-specified location, animate the dropper downward.
        /// </summary>
        public async UniTask DropAtPosition()
        {
            // The tag waits below begin on the next frame, so a state left at the same frame as
            // the trigger is still seen.
            _animator.SetTrigger(Animator.StringToHash(_triggerName));
            // Waiting for "Traverse" first keeps a leftover "End" state from a previous drop from
            // ending this wait at once.
            await WaitUntilTag("Traverse");
            await WaitUntilTag("End");
        }

        /// <summary>
        /// Reset the dropper back to top position and rotation.
        /// </summary>
        public async UniTask Reset()
        {
            // Only one frame is waited, so this does not wait for the reset animation to finish.
            _animator.SetTrigger(_ResetTriggerHash);
            await UniTask.WaitForEndOfFrame();
        }

        /// <summary>
        /// Wait until the current state on the base layer carries the specified tag, checking every frame.
        /// </summary>
        private async Task WaitUntilTag(string tag)
        {
            // No timeout: this loops every frame until the tag shows up, and while paused the
            // state never changes.
            while (true)
            {
                if (_animator.GetCurrentAnimatorStateInfo(0).IsTag(tag))
                {
                    break;
                }

                await UniTask.WaitForEndOfFrame();
            }
        }

        public void OnPause(bool isPaused)
        {
            if (isPaused)
            {
                _isPaused       = true;
                // Speed 0 freezes the state, so any WaitUntilTag in progress waits until resume.
                _animator.speed = 0f;
            }
            else
            {
                _isPaused       = false;
                _animator.speed = 1f;
            }
        }
    }
}
