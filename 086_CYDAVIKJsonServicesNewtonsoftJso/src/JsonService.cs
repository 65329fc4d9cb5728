/*
 * Implements IJsonService on Newtonsoft.Json, with every read and write using one lazily built
 * settings object. That object combines the interface-mapping converter, the dynamic-object and
 * dictionary converters, and the snake_case contract resolver. Newtonsoft's JsonException is
 * rethrown as the library's own serialization or deserialization exception, with the same message
 * and the original as the inner exception. The DynamicObject instances it creates keep a reference
 * back to this service, so their later conversions reuse the same settings.
 */
using CYDAVIK.Core.SerializationService.Json;
using CYDAVIK.JsonServices.V1.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Utility;
using System;
using JsonException = Newtonsoft.Json.JsonException;
using JsonSerializationException = CYDAVIK.Core.SerializationService.Json.JsonSerializationException;

namespace CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core
{
    public class JsonService : IJsonService
    {
        [Obsolete]
        public static bool EnableIndentFormatting;
        private bool _enableIndentFormatting;

        /// <summary>
        /// Built on first use by GetSerializerSettings and reused by every later call.
        /// </summary>
        private JsonSerializerSettings _serializerSettings;

        public object Deserialize(string json, Type objectType)
        {
            try
            {
                return global::Newtonsoft.Json.JsonConvert.DeserializeObject(json, objectType, GetSerializerSettings());
            }
            catch (JsonException ex)
            {
                throw new JsonDeserializationException(ex.Message, ex);
            }
        }

        public T Deserialize<T>(string json)
        {
            try
            {
                return global::Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, GetSerializerSettings());
            }
            catch (JsonException ex)
            {
                throw new JsonDeserializationException(ex.Message, ex);
            }
        }

        public IDynamicObject Deserialize(string json)
        {
            try
            {
                // Without a target type the result is a JToken, and only a JSON object passes this
                // cast. Other values raise an InvalidCastException, which is not wrapped. The
                // literal null gives a DynamicObject with no data.
                var jObject = (JObject)global::Newtonsoft.Json.JsonConvert.DeserializeObject(json, GetSerializerSettings());
                return new DynamicObject(this) { JObject = jObject };
            }
            catch (JsonException ex)
            {
                throw new JsonDeserializationException(ex.Message, ex);
            }
        }

        public IDynamicObject FromObject(object @object)
        {
            try
            {
                var s = GetSerializerSettings();
                var jsonSerializer = JsonSerializer.Create(GetSerializerSettings());

                // Member names come from the contract resolver, so the JObject has snake_case
                // keys, and lookups on the returned object must use them.
                var jObject = JObject.FromObject(@object, jsonSerializer);
                return new DynamicObject(this) { JObject = jObject };
            }
            catch (JsonException ex)
            {
                throw new JsonDeserializationException(ex.Message, ex);
            }
        }

        public string Serialize(object @object)
        {
            try
            {
                return global::Newtonsoft.Json.JsonConvert.SerializeObject(@object, GetSerializerSettings());
            }
            catch (JsonException ex)
            {
                throw new JsonSerializationException(ex.Message, ex);
            }
        }

        public string Serialize(object @object, bool withIndentation)
        {
            try
            {
                var serializerSettings = GetSerializerSettings();
                // A fresh settings object carries only the converters and the resolver, so the
                // cached settings keep their formatting and every other setting here is the
                // Newtonsoft default.
                var configSerializerSettings = new JsonSerializerSettings()
                {
                    Converters = serializerSettings.Converters,
                    ContractResolver = serializerSettings.ContractResolver,
                    Formatting = withIndentation ? Formatting.Indented : Formatting.None
                };

                return global::Newtonsoft.Json.JsonConvert.SerializeObject(@object, configSerializerSettings);
            }
            catch (JsonException ex)
            {
                throw new JsonSerializationException(ex.Message, ex);
            }
        }

        public void MapInteropType<TInferface, TConcrete>() where TConcrete : TInferface
        {
            MapInteropType(typeof(TInferface), typeof(TConcrete));
        }

        public void MapInteropType(Type tInterface, Type tConcrete)
        {
            // The mapping is registered through InterfaceTypeConverter, whose Converter is the one
            // placed in the shared settings.
            InterfaceTypeConverter.Map(tInterface, tConcrete);
        }

        private JsonSerializerSettings GetSerializerSettings()
        {
            if (_serializerSettings == null)
            {
                _serializerSettings = new JsonSerializerSettings();
                var converters = _serializerSettings.Converters;
                // Newtonsoft uses the first converter whose CanConvert accepts a type, so this
                // order decides which converter handles a type that several could match.
                converters.Add(InterfaceTypeConverter.Converter);
                // Passing this lets dynamic objects read from JSON convert back through the same
                // service.
                converters.Add(new DynamicObjectConverter(this));
                converters.Add(new SafeDictionaryConverter());
                _serializerSettings.ContractResolver = new JsonContractResolver();
                _serializerSettings.Formatting = _enableIndentFormatting ? Formatting.Indented : Formatting.None;
            }

            return _serializerSettings;
        }
    }
}
