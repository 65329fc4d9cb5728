/*
 * Gives the animator a random playback speed when a listed callback fires, and passes that speed
 * on to the animators found by a SyncAnimatorsBehaviour on the same state. With FirstTimeOnly set,
 * only the first call draws a speed and later calls do nothing.
 */
using System;
using System.Linq;
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class AnimatorSpeedBehaviour : BaseBehaviour
    {
        /// <summary>
        /// Bounds for the speed draw. Unity's float Random.Range includes both ends, so the
        /// defaults give speeds from 0.95 to 1.05.
        /// </summary>
        [Serializable]
        public class SpeedRange
        {
            [SerializeField] internal float m_min = 0.95f;
            [SerializeField] internal float m_max = 1.05f;

            public float Min { get { return m_min; } set { m_min = value; } }
            public float Max { get { return m_max; } set { m_max = value; } }
        }

        /// <summary>
        /// When true, m_wasRandomized stays set after the first draw and blocks every later one.
        /// </summary>
        [SerializeField] internal bool m_firstTimeOnly = true;
        [SerializeField] internal SpeedRange m_range = new SpeedRange();
        private bool m_wasRandomized;
        private SyncAnimatorsBehaviour m_syncBehaviour;

        public bool FirstTimeOnly { get { return m_firstTimeOnly; } set { m_firstTimeOnly = value; } }
        public SpeedRange Range { get { return m_range; } }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            if (!m_firstTimeOnly || !m_wasRandomized)
            {
                m_wasRandomized = true;
                // animator.speed scales every layer of this animator, not only the current state.
                animator.speed = UnityEngine.Random.Range(m_range.Min, m_range.Max);

                // The lookup result is cached; once found it is never searched for again. It asks
                // the animator for the state's behaviours, so it finds one not yet entered.
                if (m_syncBehaviour == null)
                {
                    m_syncBehaviour = animator.GetBehaviours(stateInfo.fullPathHash, layerIndex).OfType<SyncAnimatorsBehaviour>().FirstOrDefault();
                }
                if (m_syncBehaviour != null)
                {
                    m_syncBehaviour.SyncSpeeds(animator, animator.speed);
                }
            }
        }
    }
}
