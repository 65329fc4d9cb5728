/*
 * Records the start of a drag as an interaction event named "drag_begin", with the position, the
 * object name and whether the object was interactable.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions
{
    public class DragBeginInteractionEvent : InteractionEvent
    {
        private const string _name = "drag_begin";

        public DragBeginInteractionEvent(Vector2 position, string objectName, bool isInteractable) : base(position, objectName)
        {
            Name = _name;
            SetIsInteractable(isInteractable);
        }
    }
}
