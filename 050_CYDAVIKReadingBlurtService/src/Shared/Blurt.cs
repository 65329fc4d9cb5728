using System;
using System.Threading;
using CYDAVIK.Reading.PhonemeService;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.Reading.BlurtService.Shared
{
    /// <summary>
    /// A blurt character made by the blurt factory: its Animator plays each action by trigger, with
    /// the mouth blended to a phoneme, a lasting state and the hand linking of group reads.
    /// </summary>
    public class Blurt : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField] private Animator _animator;

        #endregion

        #region Constants

        private const string PhonemeBlendKey = "Blend";
        private const string StateKey = "State";
        private const string HandLinkingKey = "HandLinking";
        private const int HandLinkingNone = 0;
        private const int HandLinkingLeft = 1;
        private const int HandLinkingCenter = 2;
        private const int HandLinkingRight = 3;

        #endregion

        #region Properties

        public BlurtColor Color { get; set; }

        public PhonemeType Phoneme { get; private set; }

        #endregion

        #region Protected Methods

        protected void Init(BlurtData blurtData)
        {
            Phoneme = blurtData.PhonemeType;
            transform.localScale = blurtData.Scale;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Ends when the animation the action started has played once; a looping one ends at once.
        /// Other (no shared phoneme) shapes the mouth to the blurt's own phoneme.
        /// </summary>
        public async UniTask PlayAnimation(BlurtAction blurtAction, PhonemeType phonemeType, CancellationToken cancellationToken = default)
        {
            var mouthPhoneme = phonemeType == PhonemeType.Other ? Phoneme : phonemeType;
            if (mouthPhoneme != PhonemeType.NA)
            {
                _animator.SetFloat(PhonemeBlendKey, PhonemeSettings.GetAnimationBlendValue(mouthPhoneme));
            }

            _animator.SetTrigger(blurtAction.ToString());
            await UniTask.NextFrame(cancellationToken);

            var stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
            if (!stateInfo.loop && stateInfo.normalizedTime < 1f)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(stateInfo.length * (1f - stateInfo.normalizedTime)), cancellationToken: cancellationToken);
            }
        }

        public void SetState(BlurtState blurtState)
        {
            _animator.SetInteger(StateKey, (int)blurtState);
        }

        public void SetHandLinkingLeft()
        {
            _animator.SetInteger(HandLinkingKey, HandLinkingLeft);
        }

        public void SetHandLinkingCenter()
        {
            _animator.SetInteger(HandLinkingKey, HandLinkingCenter);
        }

        public void SetHandLinkingRight()
        {
            _animator.SetInteger(HandLinkingKey, HandLinkingRight);
        }

        public void ClearHandLinking()
        {
            _animator.SetInteger(HandLinkingKey, HandLinkingNone);
        }

        #endregion
    }
}
