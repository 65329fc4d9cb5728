using System;

namespace CYDAVIK.KrakenIoc.Core.V1
{
    /// <summary>
    /// Marks a field, property or method the container fills; a category picks a categorized
    /// binding.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
        public InjectAttribute()
        {
        }

        public InjectAttribute(object category)
        {
            Category = category;
        }

        public object Category { get; }
    }
}
