/*
 * Invokes a UnityEvent set up in the inspector whenever any listed state or state machine callback
 * fires; which callback it was is not passed on.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class UnityEventBehaviour : BaseBehaviour
    {
        [SerializeField] private UnityEvent m_event;

        protected override void StateMachineAction(Animator animator, int stateMachinePathHash, State state)
        {
            m_event.Invoke();
        }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            m_event.Invoke();
        }
    }
}
