/*
 * Forwards Unity pointer-exit events on this GameObject to the listeners held by
 * InputEventHandler.
 */
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.MonoBehaviours
{
    internal class PointerExitEventHandler : InputEventHandler, IPointerExitHandler
    {
        public void OnPointerExit(PointerEventData eventData)
        {
            InvokeEvent();
        }
    }
}
