/*
 * Works like SendMessageBehaviour but passes m_value as the single argument, so the receiving
 * method gets this float.
 */
using UnityEngine;

namespace CYDAVIK.MasteryAnimationBehaviours
{
    public class SendMessageFloatBehaviour : SendMessageBehaviour
    {
        /// <summary>
        /// The fixed value sent with every call.
        /// </summary>
        [SerializeField] internal float m_value;
        public float Value { get { return m_value; } set { m_value = value; } }

        protected override void SendMessage(GameObject receiver)
        {
            if (m_upwards)
            {
                receiver.SendMessageUpwards(m_methodName, m_value, m_options);
            }
            else
            {
                receiver.SendMessage(m_methodName, m_value, m_options);
            }
        }
    }
}
