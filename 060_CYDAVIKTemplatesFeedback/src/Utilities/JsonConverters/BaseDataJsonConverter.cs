/*
 * A Newtonsoft converter base that reads polymorphic JSON. It finds a named string property,
 * parses it case-insensitively into TEnum, asks the subclass for the concrete type mapped to that
 * value, and deserializes the object as that type. ReadJson accepts a single object or an array of
 * objects, returning a TClass or a TClass[]. Writing is not supported; CanWrite is false, so the
 * serializer writes these types without this converter.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CYDAVIK.TemplatesFeedback.Utilities.JsonConverters
{
    public abstract class BaseDataJsonConverter<TEnum, TClass> : JsonConverter where TEnum : struct, Enum
    {
        private readonly string _propertyName;
        private readonly Type _convertableType = typeof(TClass);

        /// <summary>
        /// Hidden, so every subclass must supply the discriminator property name.
        /// </summary>
        private BaseDataJsonConverter() { }
        protected BaseDataJsonConverter(string propertyName)
        {
            _propertyName = propertyName;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Any token other than an array start goes to JObject.Load, which throws unless the
            // token is an object.
            if (reader.TokenType == JsonToken.StartArray)
            {
                JArray jArray = JArray.Load(reader);
                return ReadJsonArray(serializer, jArray);
            }
            else
            {
                JObject jObject = JObject.Load(reader);
                return ReadJsonObject(serializer, jObject);
            }
        }

        /// <summary>
        /// Every element is read in order. For example, a three-item array yields a three-element
        /// TClass[]. An empty array throws.
        /// </summary>
        private TClass[] ReadJsonArray(JsonSerializer serializer, JArray jArray)
        {
            if (!jArray.HasValues)
            {
                throw new JsonException("Empty array");
            }

            TClass[] result = new TClass[jArray.Count];
            for (int i = 0; i < jArray.Count; i++)
            {
                // Each element must itself be a JSON object; any other element makes JObject.Load
                // throw.
                JObject jObject = JObject.Load(new JTokenReader(jArray[i]));
                object returnObject = ReadJsonObject(serializer, jObject);

                if (returnObject == null)
                {
                    return null;
                }
                else
                {
                    result[i] = (TClass)returnObject;
                }
            }

            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanRead => true;
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            if (objectType.IsArray)
            {
                return objectType.GetElementType() == _convertableType;
            }

            // Matches exactly TClass or TClass[], not subclasses, so the Deserialize call to a
            // mapped subtype in ReadJsonObject does not re-enter this converter.
            return objectType == _convertableType;
        }

        private object ReadJsonObject(JsonSerializer serializer, JObject jObject)
        {
            if (jObject != null)
            {
                TEnum type;
                // Checks run in order: the property is present, its value is a string, the string
                // is non-empty, and it names a valid enum value. Each failure throws a
                // JsonException naming the property.
                if (jObject.Property(_propertyName) is { } propertyNode)
                {
                    JToken jToken = propertyNode.Value;
                    if (jToken?.Type == JTokenType.String)
                    {
                        string typeString = propertyNode.Value?.ToString();
                        if (string.IsNullOrEmpty(typeString))
                        {
                            throw new JsonException($"Unable to deserialize data. Property \"{_propertyName}\" is null or empty");
                        }

                        // ignoreCase is true, so "datasetvo" parses to DatasetVO. A numeric string
                        // such as "1" also parses, even if no member has that value.
                        if (!Enum.TryParse(typeString, true, out type))
                        {
                            throw new JsonException($"Unable to deserialize data. Property \"{_propertyName}\" value is not valid: \"{typeString}\"");
                        }
                    }
                    else
                    {
                        throw new JsonException($"Use a string as for the property \"{_propertyName}\"");
                    }
                }
                else
                {
                    throw new JsonException($"Unable to deserialize data. Property \"{_propertyName}\" is not found");
                }

                Type outType = GetType(type);
                // A missing mapping raises InvalidOperationException rather than JsonException.
                if (outType == null)
                {
                    throw new InvalidOperationException($"Unable to deserialize data. There is no mapping for type \"{type}\"");
                }

                // The same JObject, discriminator property included, is read again as the mapped
                // concrete type.
                return serializer.Deserialize(new JTokenReader(jObject), outType);
            }

            return null;
        }

        protected abstract Type GetType(TEnum @enum);
    }
}
