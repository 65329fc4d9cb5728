/*
 * Base type for player interaction analytics events. Every subclass shares one trigger type passed
 * to the base event and sets its own Name. Position is stored as an x, y float array, and the
 * setters add extra fields by key through the base AddField.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events.Interactions
{
    public abstract class InteractionEvent : AnalyticsEvent
    {
        private const string _triggerType = "PlayerAction_Interact";
        private const string _objectValueKey = "object_value";
        private const string _isInteractableKey = "is_interactable";

        public string Name { get; protected set; }

        public float[] Position { get; private set; }

        public string ObjectName { get; private set; }

        protected InteractionEvent(Vector2 position, string objectName) : base(_triggerType)
        {
            Position = new[] { position.x, position.y };
            ObjectName = objectName;
        }

        /// <summary>
        /// Returns InteractionEvent rather than the subclass, so a chain after this call loses the
        /// subclass setters.
        /// </summary>
        public InteractionEvent SetObjectValue<T>(T value)
        {
            AddField(_objectValueKey, value);
            return this;
        }

        /// <summary>
        /// Returns void, unlike SetObjectValue, so it cannot be chained.
        /// </summary>
        public void SetIsInteractable(bool value)
        {
            AddField(_isInteractableKey, value);
        }
    }
}
