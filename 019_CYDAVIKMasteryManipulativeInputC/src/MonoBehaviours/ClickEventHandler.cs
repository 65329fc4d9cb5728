/*
 * Forwards Unity pointer-click events on this GameObject to the listeners held by
 * InputEventHandler.
 */
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.MonoBehaviours
{
    internal class ClickEventHandler : InputEventHandler, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            InvokeEvent();
        }
    }
}
