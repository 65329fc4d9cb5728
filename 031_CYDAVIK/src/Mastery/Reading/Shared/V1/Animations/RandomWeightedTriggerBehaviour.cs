/*
 * Chooses one Animator trigger name from a weighted list and fires it from the StateAction and
 * StateMachineAction overrides. The pick mirrors the integer variant:
 * StateMachineInitializeBehavior caches the length and total weight once, then the running sum of
 * normalized weights is compared with a random number between 0 and 1. Before that initialization
 * the cached length is -1, and the first trigger is the one chosen.
 */
#region

using UnityEngine;
using Rand = UnityEngine.Random;

#endregion

namespace CYDAVIK.Mastery.Reading.Shared.V1.Animations
{
    public class RandomWeightedTriggerBehaviour : BaseAnimBehaviour
    {
        #region Nested Types

        [System.Serializable]
        public class Trigger
        {
            [UnityEngine.Serialization.FormerlySerializedAs("name")] [UnityEngine.SerializeField] public string _name;
            [UnityEngine.Serialization.FormerlySerializedAs("weight")] [UnityEngine.SerializeField] public float _weight = 1;
        }

        #endregion

        #region Fields

        [UnityEngine.Serialization.FormerlySerializedAs("m_triggers")]
        [UnityEngine.SerializeField]
        public Trigger[] _triggers = new Trigger[] { new Trigger() };

        private string _currentTrigger;

        #endregion

        /// <summary>
        /// -1 means not yet cached; both fields are set together by StateMachineInitializeBehavior.
        /// </summary>
        private int _triggerLength = -1;
        private float _totalWeight = -1;

        #region Functions

        private void SetTotalWeight()
        {
            _totalWeight = 0;

            for (int i = 0; i < _triggerLength; i++)
            {
                _totalWeight += _triggers[i]._weight;
            }
        }

        protected override void StateMachineInitializeBehavior()
        {
            if (_triggerLength == -1 || _totalWeight == -1)
            {
                _triggerLength = _triggers.Length;

                SetTotalWeight();
            }
        }

        private string GetTrigger()
        {
            float value = Rand.Range(0f, 1f);
            float sum = 0;

            for (int i = 0; i < _triggerLength; i++)
            {
                // Example: weights 2, 1 and 1 give running sums of 0.5, 0.75 and 1.0, so a value
                // of 0.7 selects the second trigger.
                sum += _triggers[i]._weight / _totalWeight;

                if (value < sum)
                {
                    return _triggers[i]._name;
                }
            }

            // Fallback when no running sum exceeds value, for instance a value of exactly 1 or all
            // weights zero.
            return _triggers[0]._name;
        }

        protected override void StateMachineAction(Animator animator, int stateMachinePathHash, State state)
        {
            base.StateMachineAction(animator, stateMachinePathHash, state);
            SetTrigger(animator, stateMachinePathHash);
        }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            base.StateAction(animator, stateInfo, layerIndex, state);
            SetTrigger(animator, stateInfo.fullPathHash);
        }

        private void SetTrigger(Animator animator, int hash)
        {
            _currentTrigger = GetTrigger();
            animator.SetTrigger(_currentTrigger);
        }

        #endregion
    }
}
