/*
 * Calls a named method through Unity's SendMessage on the animator's game object when a listed
 * callback fires. When Upwards is set it uses SendMessageUpwards instead, which also reaches the
 * object's ancestors. Subclasses override SendMessage to pass an argument.
 */
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class SendMessageBehaviour : BaseBehaviour
    {
        [SerializeField] internal string m_methodName;
        [SerializeField] internal bool m_upwards;
        /// <summary>
        /// If left at its default, RequireReceiver, Unity logs an error when no component handles
        /// the method.
        /// </summary>
        [SerializeField] protected SendMessageOptions m_options;

        public string MethodName { get { return m_methodName; } set { m_methodName = value; } }
        public bool Upwards { get { return m_upwards; } set { m_upwards = value; } }

        protected override void StateMachineAction(Animator animator, int stateMachinePathHash, State state)
        {
            SendMessage(animator.gameObject);
        }

        protected override void StateAction(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, State state)
        {
            SendMessage(animator.gameObject);
        }

        protected virtual void SendMessage(GameObject receiver)
        {
            if (m_upwards)
            {
                receiver.SendMessageUpwards(m_methodName, m_options);
            }
            else
            {
                receiver.SendMessage(m_methodName, m_options);
            }
        }
    }
}
