/*
 * Base for the pointer handlers: it keeps one multicast delegate of listeners and calls them with
 * the owning GameObject. Subclasses only decide which Unity event triggers InvokeEvent.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.MonoBehaviours
{
    internal abstract class InputEventHandler : MonoBehaviour
    {
        private Action<GameObject> _eventListeners;

        protected void InvokeEvent()
        {
            _eventListeners?.Invoke(gameObject);
        }

        /// <summary>
        /// Counts the delegates in the invocation list, or 0 when none are attached;
        /// ManipulativeObject uses this to pick a live handler and to decide when to destroy one.
        /// </summary>
        public int ListenerCount
        {
            get
            {
                int count = 0;

                if (_eventListeners != null)
                {
                    count = _eventListeners.GetInvocationList().Length;
                }

                return count;
            }
        }

        public void AddListener(Action<GameObject> callback)
        {
            if (callback != null)
            {
                // Removing first and then adding stops duplicates: adding the same callback twice
                // still leaves ListenerCount at 1.
                _eventListeners -= callback;
                _eventListeners += callback;
            }
        }

        public void RemoveListener(Action<GameObject> callback)
        {
            if (callback != null)
            {
                _eventListeners -= callback;
            }
        }
    }
}
