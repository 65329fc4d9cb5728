/*
 * Listens for ActivityEndEvent and adds two inspector context-menu actions to fire it by hand, one
 * through the inherited RaiseEvent and one on _eventBase.
 */
using CYDAVIK.ApplicationEvents;
using CYDAVIK.EventsFramework;
using UnityEngine;

namespace CYDAVIK.ActivityFramework.Components {
    public sealed class ActivityEndEventListener : EventListenerComponent<ActivityEndEvent> {
        [ContextMenu("Invoke Local")]
        private void InvokeLocal() {
            RaiseEvent();
        }
 
        [ContextMenu("Invoke Global")]
        private void InvokeGlobal() {
            _eventBase.RaiseEvent();
        }
    }
}
