using System;

namespace CYDAVIK.JsonServices.V1.Attributes
{
    /// <summary>
    /// Keeps a member out of JSON in both directions (JsonContractResolver).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonIgnoreAttribute : Attribute
    {
    }
}
