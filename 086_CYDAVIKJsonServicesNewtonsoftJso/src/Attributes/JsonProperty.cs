using System;

namespace CYDAVIK.JsonServices.V1.Attributes
{
    /// <summary>
    /// Names the JSON field of a member instead of its snake_case name (JsonContractResolver).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonProperty : Attribute
    {
        public string Name { get; }

        public JsonProperty(string name)
        {
            Name = name;
        }
    }
}
