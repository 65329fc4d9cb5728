/*
 * Forwards Unity pointer-up events on this GameObject to the listeners held by InputEventHandler.
 */
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.MonoBehaviours
{
    internal class PointerUpEventHandler : InputEventHandler, IPointerUpHandler
    {
        public void OnPointerUp(PointerEventData eventData)
        {
            InvokeEvent();
        }
    }
}
