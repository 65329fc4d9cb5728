/*
 * Forwards Unity pointer-down events on this GameObject to the listeners held by
 * InputEventHandler.
 */
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.MonoBehaviours
{
    internal class PointerDownEventHandler : InputEventHandler, IPointerDownHandler
    {
        public void OnPointerDown(PointerEventData eventData)
        {
            InvokeEvent();
        }
    }
}
