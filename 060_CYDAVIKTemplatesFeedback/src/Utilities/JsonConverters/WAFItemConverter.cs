using System;
using System.Collections.Generic;
using CYDAVIK.TemplatesFeedback.Data.WAF;
using CYDAVIK.TemplatesFeedback.Data.WAF.Items;
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesFeedback.Utilities.JsonConverters
{
    /// <summary>
    /// Reads a WAFItem as the subclass named by its "WAFType" property. The attribute on WAFItem
    /// also reaches its subclasses, so a subclass is filled here directly instead of looping back.
    /// </summary>
    public class WAFItemConverter : BaseDataJsonConverter<WAFType, WAFItem>
    {
        private static readonly Dictionary<WAFType, Type> _mappings = new Dictionary<WAFType, Type>
        {
            { WAFType.None, typeof(NoneWAFItem) },
            { WAFType.ProblemType, typeof(ProblemTypeWAFItem) },
            { WAFType.DatasetAnimation, typeof(DatasetAnimationWAFItem) },
            { WAFType.ProblemTypeVO, typeof(ProblemTypeVOWAFItem) },
            { WAFType.DatasetVO, typeof(DatasetVOWAFItem) },
            { WAFType.GlobalVO, typeof(GlobalVOWAFItem) },
        };

        public WAFItemConverter() : base("WAFType") { }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(WAFItem) || objectType == typeof(WAFItem[]))
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }

            var item = Activator.CreateInstance(objectType);
            serializer.Populate(reader, item);
            return item;
        }

        protected override Type GetType(WAFType @enum)
        {
            _mappings.TryGetValue(@enum, out var type);
            return type;
        }
    }
}
