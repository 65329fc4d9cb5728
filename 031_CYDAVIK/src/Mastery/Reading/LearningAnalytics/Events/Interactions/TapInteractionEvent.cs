/*
 * Records a tap as an interaction event named "touch_tap", with the position, the object name and
 * whether the object was interactable.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions
{
    public class TapInteractionEvent : InteractionEvent
    {
        private const string _name = "touch_tap";

        public TapInteractionEvent(Vector2 position, string objectName, bool isInteractable) : base(position, objectName)
        {
            Name = _name;
            SetIsInteractable(isInteractable);
        }
    }
}
