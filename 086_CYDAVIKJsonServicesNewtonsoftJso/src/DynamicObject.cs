/*
 * Wraps a parsed JSON object or token so callers can read named values or turn the whole value
 * into a typed object through the owning IJsonService. Every method checks JObject first and falls
 * back to JToken, and returns default values when neither is set. Whole-object conversions go back
 * to JSON text and through the service, so its converters and naming rules apply.
 */
using CYDAVIK.JsonServices.V1.Interfaces;
using Newtonsoft.Json.Linq;
using System;

namespace CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core
{
    public class DynamicObject : IDynamicObject
    {
        private readonly IJsonService _jsonService;

        public JObject JObject { get; set; }
        public JToken JToken { get; set; }

        public DynamicObject(IJsonService jsonService)
        {
            _jsonService = jsonService;
        }

        /// <summary>
        /// Example: for {"user_id":5}, GetValue&lt;int&gt;("user_id") returns 5, and a name that is
        /// not present returns 0.
        /// </summary>
        public T GetValue<T>(string propertyName)
        {
            if (JObject != null)
                return GetValueFromJObject<T>(propertyName);
            else if (JToken != null)
                return GetValueFromJToken<T>(propertyName);

            return default(T);
        }

        private T GetValueFromJObject<T>(string propertyName)
        {
            var tObject = JObject.GetValue(propertyName);
            if (tObject == null)
                return default(T);

            // Asking for an IDynamicObject wraps the child token in a new DynamicObject with the
            // same service, so nested objects can be read level by level.
            if (typeof(IDynamicObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new DynamicObject(_jsonService) { JToken = tObject };

            return tObject.Value<T>();
        }

        private T GetValueFromJToken<T>(string propertyName)
        {
            var tObject = JToken.Value<JToken>(propertyName);
            if (tObject == null)
                return default(T);

            if (typeof(IDynamicObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new DynamicObject(_jsonService) { JToken = tObject };

            return tObject.Value<T>();
        }

        /// <summary>
        /// The text is parsed again by the service rather than converted from the token directly.
        /// </summary>
        public T ToObject<T>()
        {
            if (JObject != null)
                return _jsonService.Deserialize<T>(JObject.ToString());
            else if (JToken != null)
                return _jsonService.Deserialize<T>(JToken.ToString());

            return default(T);
        }

        public object ToObject(Type type)
        {
            if (JObject != null)
                return _jsonService.Deserialize(JObject.ToString(), type);
            else if (JToken != null)
                return _jsonService.Deserialize(JToken.ToString(), type);

            return null;
        }
    }
}
