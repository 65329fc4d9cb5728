/*
 * Implements the JSON contract with Newtonsoft.Json, turning the library's own JsonException into
 * this namespace's deserialization or serialization exception, so callers can catch one exception
 * family.
 */
using Newtonsoft.Json;
using CYDAVIK.Core.SerializationService.Json.Interfaces;

namespace CYDAVIK.Core.SerializationService.Json
{
    public class JsonService : IJsonService
    {
        public T Deserialize<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                // The library type is written out in full because this namespace declares its own
                // JsonException; other exception types pass through unwrapped.
                throw new JsonDeserializationException(ex.Message, ex);
            }
        }

        public string Serialize(object obj, bool withIndentation = false)
        {
            try
            {
                var config = new JsonSerializerSettings();
                // A new settings object is built on each call, so no indentation choice carries
                // over between calls.
                config.Formatting = withIndentation ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None;

                return JsonConvert.SerializeObject(obj, config);
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                throw new JsonSerializationException(ex.Message, ex);
            }
        }
    }

}
