/*
 * Sets a named animator trigger whenever a listed state or state machine callback fires. Unity
 * keeps the trigger set until a transition consumes it.
 */
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class SetTriggerBehaviour : BaseBehaviour
    {
        [SerializeField] internal string m_name = "";

        public string Name { get { return m_name; } set { m_name = value; } }

        protected override void StateMachineAction(Animator animator, int stateMachinePathHash, State state)
        {
            animator.SetTrigger(m_name);
        }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            animator.SetTrigger(m_name);
        }
    }
}
