/*
 * Forwards pointer down and up events from the Unity event system to the PointerDown and PointerUp
 * delegates, but only while CanCheckInteraction is true; while it is false, both events are
 * dropped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class InteractableHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public Action PointerUp;
        public Action PointerDown;
        public bool CanCheckInteraction;

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            if (CanCheckInteraction)
                PointerDown?.Invoke();
        }

        public void OnPointerUp(PointerEventData pointerEventData)
        {
            if (CanCheckInteraction)
                PointerUp?.Invoke();
        }
    }
}
