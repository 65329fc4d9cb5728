using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using Newtonsoft.Json;

/// <summary>
/// Writes an analytics event as one flat JSON object: each property becomes a field, and the
/// entries of the optional-params dictionary are spliced in at the same level rather than nested.
/// </summary>
public class AnalyticsEventJsonConverter : JsonConverter
{
    private readonly string _dictionaryFieldName = "OptionalParams";
    
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteStartObject();

        // Properties are written in the order reflection returns them, so a dictionary key equal
        // to a property's output name produces a duplicate field name in the object.
        foreach (var property in value.GetType().GetProperties())
        {
            // Process all properties except for the Optional Params dictionary.
            if (property.Name != _dictionaryFieldName)
            {
                var attribute =  property
                    .GetCustomAttributes(true)
                    .OfType<JsonPropertyAttribute>()
                    .FirstOrDefault();
                
                var attributePropertyName = string.Empty;
                
                //Use the property name from a potential optional custom attribute.
                if (attribute != null)
                {
                    // An attribute with no PropertyName set leaves this null, which
                    // WritePropertyName does not accept.
                    attributePropertyName = attribute.PropertyName;
                }
                else
                {
                    //Convert the property into snake case.
                    attributePropertyName = Regex
                        .Replace(property.Name, "((?<!^)([A-Z][a-z]|(?<=[a-z])[A-Z]))", " $1")
                        .Trim().ToLower().Replace(" ", "_");
                }

                writer.WritePropertyName(attributePropertyName);
                serializer.Serialize(writer, property.GetValue(value, null));
            }
            else
            {
                //Process every key/value pair in the optional params dictionary.
                foreach (KeyValuePair<string, object> pair in ((AnalyticsEvent)value).OptionalParams)
                {
                    writer.WritePropertyName(pair.Key);
                    serializer.Serialize(writer,pair.Value);
                }
            }
        }

        writer.WriteEndObject();
    }

    //This method should not be called for our purposes, simply return the object if requested.
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        return serializer.Deserialize(reader);
    }

    public override bool CanConvert(Type objectType) 
    {
        // Claims every type, so the converter only behaves correctly where it is attached to
        // analytics event types.
        return true;
    }
}
