/*
 * Forwards Unity pointer-enter events on this GameObject to the listeners held by
 * InputEventHandler.
 */
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.MonoBehaviours
{
    internal class PointerEnterEventHandler : InputEventHandler, IPointerEnterHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            InvokeEvent();
        }
    }
}
