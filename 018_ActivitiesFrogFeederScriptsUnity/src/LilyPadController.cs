/*
 * Controls one lilypad: shows a sprite on its renderer and drives its Animator with Open and Close
 * triggers, each clearing the other first so only the latest request is pending.
 */
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class LilyPadController : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private Animator _animator;

        private readonly int _openHash = Animator.StringToHash("Open");
        private readonly int _closeHash = Animator.StringToHash("Close");

        public void SetImage(Sprite image)
        {
            _spriteRenderer.sprite = image;
        }

        public void OpenPad()
        {
            _animator.ResetTrigger(_closeHash);
            _animator.SetTrigger(_openHash);
        }
        
        public void ClosePad()
        {
            _animator.ResetTrigger(_openHash);
            _animator.SetTrigger(_closeHash);
        }
    }
}
