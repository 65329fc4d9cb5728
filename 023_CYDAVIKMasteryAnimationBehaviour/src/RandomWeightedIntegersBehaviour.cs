/*
 * Picks an integer at random by weight when a listed callback fires and writes it to an animator
 * parameter, as an int or a float. It can optionally also set a trigger. Each write is repeated on
 * the animators of a SyncAnimatorsBehaviour on the same state, which is looked up by state hash
 * and kept once found.
 */
using System;
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class RandomWeightedIntegersBehaviour : BaseBehaviour
    {
        /// <summary>
        /// One candidate value and its relative weight; the weights need not sum to 1.
        /// </summary>
        [Serializable]
        public class Int
        {
            public int value;
            public float weight = 1;
        }
        
        /// <summary>
        /// Expects at least one entry, since GetInt falls back to index 0.
        /// </summary>
        [SerializeField] internal Int[] m_ints = new Int[] { new Int() };
        [SerializeField] internal string m_intName;
        [SerializeField] internal string m_triggerName;
        /// <summary>
        /// When true, the value is written with SetFloat, for parameters declared as floats.
        /// </summary>
        [SerializeField] internal bool m_convertToFloats = false;

        private int m_currentInt;
        private SyncAnimatorsBehaviour m_syncBehaviour;

        public string IntName { get { return m_intName; } set { m_intName = value; } }
        public string TriggerName { get { return m_triggerName; } set { m_triggerName = value; } }
        public bool ConvertToFloats { get { return m_convertToFloats; } set { m_convertToFloats = value; } }
        public Int[] Ints { get { return m_ints; } set { m_ints = value; } }

        private float TotalWeight
        {
            get
            {
                float weight = 0;
                for (int i = 0, imax = m_ints.Length; i < imax; i++)
                {
                    weight += m_ints[i].weight;
                }
                return weight;
            }
        }

        protected override void StateMachineAction(Animator animator, int stateMachinePathHash, State state)
        {
            SetInt(animator, stateMachinePathHash);
        }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            SetInt(animator, stateInfo.fullPathHash);
        }

        private void SetInt(Animator animator, int hash)
        {
            m_currentInt = GetInt();

            // Only a found behaviour is kept, so a miss, such as a sync behaviour that has not
            // entered its state yet, is searched for again on the next call.
            if (m_syncBehaviour == null)
            {
                m_syncBehaviour = FindBehaviourOnState<SyncAnimatorsBehaviour>(animator, hash);
            }

            if (m_convertToFloats)
            {
                animator.SetFloat(m_intName, m_currentInt);
            }
            else
            {
                animator.SetInteger(m_intName, m_currentInt);
            }
            if (m_syncBehaviour != null)
            {
                if (m_convertToFloats)
                {
                    m_syncBehaviour.SyncFloats(animator, m_intName, m_currentInt);
                }
                else
                {
                    m_syncBehaviour.SyncIntegers(animator, m_intName, m_currentInt);
                }
            }

            // The trigger is optional; it is set after the number parameter has been written.
            if (!string.IsNullOrEmpty(m_triggerName))
            {
                animator.SetTrigger(m_triggerName);
                if (m_syncBehaviour != null)
                {
                    m_syncBehaviour.SyncTriggers(animator, m_triggerName);
                }
            }
        }

        /// <summary>
        /// Walks the cumulative share of each weight: weights 1 and 3 give thresholds 0.25 and 1,
        /// so a draw of 0.6 picks the second value. The float draw may equal 1, and rounding may
        /// leave the last threshold just below it; in that case the first value is returned.
        /// </summary>
        private int GetInt()
        {
            float randomNumber = UnityEngine.Random.Range(0f, 1f);
            float threshold = 0;
            for (int i = 0, imax = m_ints.Length; i < imax; i++)
            {
                threshold += m_ints[i].weight / TotalWeight;
                if (randomNumber < threshold)
                {
                    return m_ints[i].value;
                }
            }
            return m_ints[0].value;
        }
    }
}
