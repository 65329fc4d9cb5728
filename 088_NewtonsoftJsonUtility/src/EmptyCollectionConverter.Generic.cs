using System;

namespace Newtonsoft.Json.Utility
{
    /// <summary>
    /// Reads a collection that the server writes as an empty JSON array when it has no entries
    /// (for example an empty map sent as []) as a new, empty T; anything else reads as usual.
    /// </summary>
    public class EmptyCollectionConverter<T> : JsonConverter where T : new()
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(T);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            var value = new T();
            if (reader.TokenType == JsonToken.StartArray)
                reader.Skip();
            else
                serializer.Populate(reader, value);

            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
