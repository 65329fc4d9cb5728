using System;
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    /// <summary>
    /// Restarts the state at a random point of its clip, on its own layer.
    /// </summary>
    public class RandomPlayPositionBehaviour : BaseBehaviour
    {
        [SerializeField] internal bool m_firstTimeOnly = true;

        private bool m_wasRandomized;

        public bool FirstTimeOnly { get { return m_firstTimeOnly; } set { m_firstTimeOnly = value; } }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            if (!m_firstTimeOnly || !m_wasRandomized)
            {
                m_wasRandomized = true;

                // Play jumps within the current state; FirstTimeOnly guards against a re-entry
                // loop on each enter.
                animator.Play(stateInfo.fullPathHash, layerIndex, UnityEngine.Random.Range(0f, 1f));
            }
        }
    }
}
