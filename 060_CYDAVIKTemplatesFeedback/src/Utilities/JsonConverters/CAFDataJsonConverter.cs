/*
 * Reads CAFItem JSON, or arrays of it, by the string in its "CAFType" property, with
 * CAFDataFactory.GetMapping giving the concrete class for each value.
 */
using System;
using CYDAVIK.TemplatesFeedback.Data.CAF;
using CYDAVIK.TemplatesFeedback.Factories;

namespace CYDAVIK.TemplatesFeedback.Utilities.JsonConverters
{
    public class CAFDataJsonConverter : BaseDataJsonConverter<CAFType, CAFItem>
    {
        public CAFDataJsonConverter() : base("CAFType") { }

        protected override Type GetType(CAFType @enum) => CAFDataFactory.GetMapping(@enum);
    }
}
