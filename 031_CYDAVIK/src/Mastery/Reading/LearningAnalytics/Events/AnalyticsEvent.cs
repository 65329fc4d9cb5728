/*
 * Base event: a trigger type fixed at construction, a Time that callers set, and a dictionary of
 * extra fields that subclasses and callers fill through AddField.
 */
using System.Collections.Generic;

using CYDAVIK.Mastery.Reading.Analytics.Interfaces;

using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    [JsonConverter(typeof(AnalyticsEventJsonConverter))]
    public class AnalyticsEvent : IAnalyticsEvent
    {
        public long Time { get; set; }
        public string TriggerType { get; private set; }
            
        public Dictionary<string, object> OptionalParams { get; private set; }

        public AnalyticsEvent(string triggerType)
        {
            TriggerType = triggerType;
            OptionalParams = new Dictionary<string, object>();
        }

        /// <summary>
        /// Inserts or overwrites, so a repeated key keeps only the last value: AddField("a", 1)
        /// then AddField("a", 2) leaves 2.
        /// </summary>
        public void AddField(string key, object value)
        {
            if (!OptionalParams.ContainsKey(key))
            {
                OptionalParams.Add(key, value);
            }
            else
            {
                OptionalParams[key] = value;
            }
        }
    }
}
