/*
 * Sets one animator integer parameter to m_value whenever a listed callback fires, whether it
 * comes from a state or a state machine; the m_states list alone decides when.
 */
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class SetIntBehaviour : BaseBehaviour
    {
        [SerializeField] internal string m_name = "";
        [SerializeField] internal int m_value;

        public string Name { get { return m_name; } set { m_name = value; } }
        public int Value { get { return m_value; } set { m_value = value; } }

        protected override void StateMachineAction(Animator animator, int stateMachinePathHash, State state)
        {
            animator.SetInteger(m_name, m_value);
        }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            animator.SetInteger(m_name, m_value);
        }
    }
}
