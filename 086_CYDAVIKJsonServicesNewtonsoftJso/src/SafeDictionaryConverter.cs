/*
 * Reads and writes concrete types implementing IDictionary<,> as JSON objects, converting each
 * property name to the key type and each value to the value type. Reflection decides once per type
 * whether it is a dictionary and what its key and value types are, and the results are kept in two
 * lock-guarded caches. ReadJson relies on CanConvert having already run for the same type, because
 * that call fills the argument-type cache.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core
{
    /// <summary>
    /// Custom converter for Dictionaries as they are not handled in <see href="https://github.com/JamesNK/Newtonsoft.Json/blob/master/Src/Newtonsoft.Json/Serialization/JsonSerializer.cs">JsonSerializer.cs</see> on Deserialize 
    /// Refer to <see href="https://github.com/JamesNK/Newtonsoft.Json/blob/master/Src/Newtonsoft.Json/Serialization/JsonSerializerInternalReader.cs">JsonSerializerInternalReader.cs</see> on line #414 on CreateValueInternal method
    /// </summary>
    public class SafeDictionaryConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // JObject implements IDictionary<string, JToken>, so without these exclusions it would
            // be taken from Newtonsoft's own handling.
            return IsGenericIDictionaryType(objectType) &&
                    objectType != typeof(JObject) &&
                    objectType != typeof(JToken);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            //see https://github.com/JamesNK/Newtonsoft.Json/issues/1446
            if (reader.TokenType == JsonToken.StartArray)
            {
                // An array in place of an object is skipped up to EndArray, and the member is read
                // as null.
                while (reader.TokenType != JsonToken.EndArray)
                    reader.Read();
                return null;
            }

            var dictTypes = GetGenericDictionaryArgumentTypes(objectType);
            var keyType = dictTypes.Key;
            var valueType = dictTypes.Value;

            // The target must be a concrete type with a public parameterless constructor, such as
            // Dictionary<int, string>. An interface type makes Activator throw.
            var dict = (IDictionary)Activator.CreateInstance(objectType);
            if (reader.TokenType == JsonToken.StartObject)
            {
                reader.Read();
                while (reader.TokenType == JsonToken.PropertyName)
                {
                    var key = reader.Value;
                    reader.Read();
                    // Deserialize consumes the whole value and leaves the reader on its last
                    // token. The Read at the end of the loop then moves to the next PropertyName
                    // or to EndObject, and EndObject ends the loop where Newtonsoft expects a
                    // converter to stop.
                    var val = serializer.Deserialize(reader, valueType);

                    // Example: for Dictionary<int, string> and {"7":"a"}, the key "7" becomes 7
                    // through Convert.ChangeType. A repeated name overwrites the earlier entry.
                    var convertedKey = ConvertKey(keyType, key);
                    var convertedValue = ConvertValue(valueType, val);

                    dict[convertedKey] = convertedValue;
                    reader.Read();
                }
            }

            return dict;
        }

        private bool IsGenericIDictionaryType(Type type)
        {
            bool isGenericIDictionaryType;
            // The check and the fill take separate locks, so two threads may compute the same
            // type. Both write the same result.
            lock (_cachedCheckedTypes)
            {
                isGenericIDictionaryType = _cachedCheckedTypes.ContainsKey(type);
            }

            if (!isGenericIDictionaryType)
                CheckCacheGenericIDictionaryType(type);

            lock (_cachedCheckedTypes)
            {
                return _cachedCheckedTypes[type];
            }
        }

        private KeyValuePair<Type, Type> GetGenericDictionaryArgumentTypes(Type type)
        {
            bool hasDictIArgs;
            lock (_cachedIDictionaryGenericTypes)
            {
                hasDictIArgs = _cachedIDictionaryGenericTypes.ContainsKey(type);
            }

            if (!hasDictIArgs)
                CheckCacheGenericIDictionaryType(type);

            lock (_cachedIDictionaryGenericTypes)
            {
                // Only dictionary types get an entry here, so any other type throws
                // KeyNotFoundException.
                return _cachedIDictionaryGenericTypes[type];
            }
        }

        private void CheckCacheGenericIDictionaryType(Type type)
        {
            bool isDict = false;

            var interfaces = type.GetInterfaces();
            foreach (var interfaceType in interfaces)
            {
                if (interfaceType.IsGenericType &&
                    interfaceType.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                {
                    var keyType = interfaceType.GetGenericArguments()[0];
                    var valueType = interfaceType.GetGenericArguments()[1];
                    lock (_cachedIDictionaryGenericTypes)
                    {
                        _cachedIDictionaryGenericTypes[type] = new KeyValuePair<Type, Type>(keyType, valueType);
                    }

                    isDict = true;
                    break;
                }
            }

            lock (_cachedCheckedTypes)
            {
                // Non-dictionary types are cached as false too, so reflection runs once per type.
                _cachedCheckedTypes[type] = isDict;
            }
        }

        private object ConvertKey(Type keyType, object key)
        {
            if (keyType.IsEnum)
                return Enum.Parse(keyType, key?.ToString());

            return Convert.ChangeType(key, keyType);
        }

        private object ConvertValue(Type propertyType, object value)
        {
            if (propertyType.IsEnum)
                return Enum.Parse(propertyType, value.ToString());

            if (propertyType.IsValueType)
            {
                var underlyingType = Nullable.GetUnderlyingType(propertyType);
                // For a nullable type such as int?, a null value stays null and any other value is
                // converted to int.
                if (underlyingType != null)
                    return value == null ? null : Convert.ChangeType(value, underlyingType);

                return Convert.ChangeType(value, propertyType);
            }

            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var dict = ((IDictionary)value);

            writer.WriteStartObject();

            foreach (var key in dict.Keys)
            {
                var val = dict[key];
                // Keys are written with ToString, so the int 7 becomes "7". Values go through the
                // serializer, so the configured converters apply.
                writer.WritePropertyName(key.ToString());
                serializer.Serialize(writer, val);
            }

            writer.WriteEndObject();
        }

        private readonly Dictionary<Type, bool> _cachedCheckedTypes = new Dictionary<Type, bool>();
        private readonly Dictionary<Type, KeyValuePair<Type, Type>> _cachedIDictionaryGenericTypes = new Dictionary<Type, KeyValuePair<Type, Type>>();
    }
}
