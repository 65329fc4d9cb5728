/*
 * Maps each correct-answer type to its item class through a read-only table built once in the
 * static constructor, and creates empty items of the mapped class by reflection.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.TemplatesFeedback.Data.CAF;
using CYDAVIK.TemplatesFeedback.Data.CAF.Items;

namespace CYDAVIK.TemplatesFeedback.Factories
{
    public static class CAFDataFactory
    {
        private static readonly IReadOnlyDictionary<CAFType, Type> _Mappings;

        static CAFDataFactory()
        {
            _Mappings = new Dictionary<CAFType, Type> {
                //CAFITEM         //CAFITEM DATA CLASS
                {CAFType.None, typeof(NoneCAFItem)},
                {CAFType.DatasetVO, typeof(DatasetVOCAFItem)},
                {CAFType.GlobalVO, typeof(GlobalVOCAFItem)}
            };
        }

        public static Type GetMapping(CAFType cafType)
        {
            // An unmapped value leaves type null, so callers get null instead of an exception.
            _Mappings.TryGetValue(cafType, out var type);
            return type;
        }

        public static CAFItem Create(CAFType type)
        {
            if (_Mappings.TryGetValue(type, out var cafItemType))
            {
                // Relies on a public parameterless constructor, which each mapped class has by
                // default.
                return (CAFItem) Activator.CreateInstance(cafItemType);
            }
            
            return null;
        }
    }
}
