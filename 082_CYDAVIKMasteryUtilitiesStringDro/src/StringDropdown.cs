/*
 * Holds a serialized string value and key name in a struct, and records a Type through an
 * attribute allowed once per field.
 */
using System;
using UnityEngine;

namespace CYDAVIK.MasteryUtilities.StringDropdown
{
    [Serializable]
    public struct StringDropdown
    {
        [SerializeField] private string _stringValue;
        /// <summary>
        /// Serialized with the value, but Value exposes only the string value, not this key name.
        /// </summary>
        [SerializeField] private string _stringKeyName;
        
        public string Value => _stringValue;
    }
    
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class StringDropdownAttribute : Attribute
    {
        private Type _staticClassType;

        public Type StaticStringClassType => _staticClassType;
        
        public StringDropdownAttribute(Type staticStringClassType)
        {
            _staticClassType = staticStringClassType;
        }
    }
}
