/*
 * Carries one pointer event from a clickable: its kind (click, down or up) and Unity's pointer
 * data. ClickableMono reuses a single instance, so the values change with each event.
 */
using System;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public class ClickableEventArgs : EventArgs
    {
        public EventType ClickType { get; set; }
        public PointerEventData PointerEventData { get; set; }

        public enum EventType
        {
            Click,
            Down,
            Up
        }
    }
}
