/*
 * Sets one of several animator triggers, chosen at random by weight, when a listed callback fires.
 * The same trigger is then set on the animators of a SyncAnimatorsBehaviour on the same state,
 * which is found by state hash and kept once found.
 */
using System;
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class RandomWeightedTriggersBehaviour : BaseBehaviour
    {
        [Serializable]
        public class Trigger
        {
            public string name;
            public float weight = 1;
        }

        /// <summary>
        /// Needs at least one entry, because GetTrigger falls back to index 0.
        /// </summary>
        [SerializeField] internal Trigger[] m_triggers = new Trigger[] { new Trigger() };

        private string m_currentTrigger;
        private SyncAnimatorsBehaviour m_syncBehaviour;

        public Trigger[] Triggers { get { return m_triggers; } set { m_triggers = value; } }

        private float TotalWeight
        {
            get
            {
                float weight = 0;
                for (int i = 0, imax = m_triggers.Length; i < imax; i++)
                {
                    weight += m_triggers[i].weight;
                }
                return weight;
            }
        }

        /// <summary>
        /// Same cumulative walk as the integer picker: weights 2, 1 and 1 give thresholds 0.5, 0.75
        /// and 1, so a draw of 0.7 picks the second name. A draw not below any threshold returns
        /// the first name.
        /// </summary>
        private string GetTrigger()
        {
            float randomNumber = UnityEngine.Random.Range(0f, 1f);
            float threshold = 0;
            for (int i = 0, imax = m_triggers.Length; i < imax; i++)
            {
                threshold += m_triggers[i].weight / TotalWeight;
                if (randomNumber < threshold)
                {
                    return m_triggers[i].name;
                }
            }
            return m_triggers[0].name;
        }

        protected override void StateMachineAction(Animator animator, int stateMachinePathHash, State state)
        {
            SetTrigger(animator, stateMachinePathHash);
        }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            SetTrigger(animator, stateInfo.fullPathHash);
        }

        private void SetTrigger(Animator animator, int hash)
        {
            m_currentTrigger = GetTrigger();
            // The trigger is set on this animator before the lookup, so it is set even if no sync
            // behaviour is found.
            animator.SetTrigger(m_currentTrigger);

            if (m_syncBehaviour == null)
            {
                m_syncBehaviour = FindBehaviourOnState<SyncAnimatorsBehaviour>(animator, hash);
            }
            if (m_syncBehaviour != null)
            {
                m_syncBehaviour.SyncTriggers(animator, m_currentTrigger);
            }
        }
    }
}
