/*
 * Lets Newtonsoft read and write IDynamicObject members: a JSON object is read into a
 * DynamicObject holding a JObject, and writing emits the wrapped token unchanged.
 */
using CYDAVIK.JsonServices.V1.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core
{
    public class DynamicObjectConverter : JsonConverter
    {
        private readonly IJsonService _jsonService;

        public DynamicObjectConverter(IJsonService jsonService)
        {
            _jsonService = jsonService;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(IDynamicObject).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            //see https://github.com/JamesNK/Newtonsoft.Json/issues/1446
            if (reader.TokenType == JsonToken.StartArray)
            {
                while (reader.TokenType != JsonToken.EndArray)
                    reader.Read();
                return new DynamicObject(_jsonService);
            }

            // JObject.Load expects the reader on StartObject, so a primitive value here makes it
            // throw.
            var dObject = JObject.Load(reader);
            return new DynamicObject(_jsonService) { JObject = dObject };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The wrapped token goes back to the serializer as is, so its keys keep their stored
            // names without snake_case renaming.
            var dObject = (DynamicObject)value;
            if (dObject.JObject != null)
                serializer.Serialize(writer, dObject.JObject);

            if (dObject.JToken != null)
                serializer.Serialize(writer, dObject.JToken);
        }
    }
}
