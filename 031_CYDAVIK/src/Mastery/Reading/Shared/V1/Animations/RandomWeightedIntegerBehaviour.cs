/*
 * Picks one integer from a weighted list in the StateAction and StateMachineAction overrides and
 * writes it to an Animator parameter, either as an int or as a float. It then fires a trigger if
 * one is named. StateMachineInitializeBehavior caches the list length and the weight total once,
 * and GetInt walks the running sum of normalized weights against a random number. If that
 * initialization never ran, the cached length stays -1, the loop is skipped, and the first entry's
 * value is returned.
 */
#region

using UnityEngine;
using Rand = UnityEngine.Random;

#endregion

namespace CYDAVIK.Mastery.Reading.Shared.V1.Animations
{
    public class RandomWeightedIntegerBehaviour : BaseAnimBehaviour
    {
        #region Nested Types

        /// <summary>
        /// One weighted choice. Weights are relative to the sum of all entries, so weights of 1 and
        /// 3 give probabilities of 0.25 and 0.75.
        /// </summary>
        [System.Serializable]
        public class Int
        {
            [UnityEngine.Serialization.FormerlySerializedAs("value")] [UnityEngine.SerializeField] public int _value;
            [UnityEngine.Serialization.FormerlySerializedAs("weight")] [UnityEngine.SerializeField] public float _weight = 1;
        }

        #endregion

        #region Fields

        [UnityEngine.Serialization.FormerlySerializedAs("m_intName")] [UnityEngine.SerializeField] public string _intName;

        [UnityEngine.Serialization.FormerlySerializedAs("m_ints")]
        [UnityEngine.SerializeField]
        public Int[] _ints = new Int[] { new Int() };

        [UnityEngine.Serialization.FormerlySerializedAs("m_triggerName")] [UnityEngine.SerializeField] public string _triggerName;

        [UnityEngine.Serialization.FormerlySerializedAs("m_convertToFloats")] [UnityEngine.SerializeField]
        public bool _convertToFloats;

        private int _currentInt;

        /// <summary>
        /// -1 marks the length and the total as not yet cached; StateMachineInitializeBehavior sets
        /// both together.
        /// </summary>
        private int _intLength = -1;

        private float _totalWeight = -1;

        #endregion

        #region Functions

        private void SetTotalWeight()
        {
            _totalWeight = 0;

            for (int i = 0; i < _intLength; i++)
            {
                _totalWeight += _ints[i]._weight;
            }
        }

        protected override void StateMachineAction(Animator animator, int stateMachinePathHash, State state)
        {
            base.StateMachineAction(animator, stateMachinePathHash, state);
            SetInt(animator, stateMachinePathHash);
        }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            base.StateAction(animator, stateInfo, layerIndex, state);
            SetInt(animator, stateInfo.fullPathHash);
        }

        /// <summary>
        /// The cache is filled only once, so entries added to or removed from _ints afterwards are
        /// not seen by GetInt.
        /// </summary>
        protected override void StateMachineInitializeBehavior()
        {
            if (_intLength == -1 || _totalWeight == -1)
            {
                _intLength = _ints.Length;
                SetTotalWeight();
            }
        }

        private void SetInt(Animator animator, int hash)
        {
            _currentInt = GetInt();

            if (_convertToFloats)
            {
                animator.SetFloat(_intName, _currentInt);
            }
            else
            {
                animator.SetInteger(_intName, _currentInt);
            }

            if (!string.IsNullOrEmpty(_triggerName))
            {
                animator.SetTrigger(_triggerName);
            }
        }

        private int GetInt()
        {
            // Example: weights 1 and 3 give a total of 4 and running sums of 0.25 and then 1.0, so
            // a value of 0.6 fails the first test and returns the second entry.
            float value = Rand.Range(0f, 1f);
            float sum = 0;

            for (int i = 0; i < _intLength; i++)
            {
                sum += _ints[i]._weight / _totalWeight;

                if (value < sum)
                {
                    return _ints[i]._value;
                }
            }

            // Reached when value is not below the final running sum, for example a value of
            // exactly 1, or a total weight of zero where each share is NaN and every comparison
            // fails.
            return _ints[0]._value;
        }

        #endregion
    }
}
