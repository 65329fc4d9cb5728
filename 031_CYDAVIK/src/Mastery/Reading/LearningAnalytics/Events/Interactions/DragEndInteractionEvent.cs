/*
 * Describes the end of a drag for analytics. Beyond the base position and object name, it keeps
 * the start position as a two-element array and the drag duration. Its setters add optional
 * destination fields under fixed keys, and two of them return the event so calls can be chained.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions
{
    public class DragEndInteractionEvent : InteractionEvent
    {
        private const string _name = "drag_end";
        private const string _destinationObjectNameKey = "destination_object_name";
        private const string _destinationObjectValueeKey = "destination_object_value";
        private const string _destinationEmptyKey = "destination_empty";

        public float[] StartPosition { get; private set; }
        public long Duration { get; private set; }

        public DragEndInteractionEvent(Vector2 position, Vector2 startPosition, string objectName, long duration) : base(position, objectName)
        {
            // Stored as x then y, the same layout the base class uses for Position.
            StartPosition = new[] { startPosition.x, startPosition.y };
            Name = _name;
            Duration = duration;
        }

        /// <summary>
        /// Returns the event, so it can be chained with SetDestinationEmpty.
        /// </summary>
        public DragEndInteractionEvent SetDestinationObjectName(string destionationObjectName)
        {
            AddField(_destinationObjectNameKey, destionationObjectName);
            return this;
        }

        public void SetDestinationValueName<T>(T destionationObjectValue)
        {
            // Returns void, so a chain of setters must end with this call.
            AddField(_destinationObjectValueeKey, destionationObjectValue);
        }

        public DragEndInteractionEvent SetDestinationEmpty(bool destinationEmpty)
        {
            AddField(_destinationEmptyKey, destinationEmpty);
            return this;
        }
    }
}
