/*
 * Keeps player values in a string-keyed dictionary of boxed objects and converts them on the way
 * in and out. Increment and Decrement treat a missing or null entry as zero and pick the numeric
 * type from what is stored. They write the result back through Set, which rejects null or empty
 * keys. GetPropertiesPayload serializes each non-null value to JSON together with its
 * assembly-qualified type name. ImportPropertiesPayload reverses this, so values come back as the
 * type they were saved with.
 */
using System;
using System.Collections.Generic;

using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Payloads;

using CYDAVIK.JsonServices.V1.Interfaces;

using JetBrains.Annotations;

// ReSharper disable InconsistentNaming

namespace CYDAVIK.GameSdk.V1.Games
{
    public class PlayerProperties : IPlayerProperties
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        private readonly IJsonService _jsonService;

        public PlayerProperties(IJsonService jsonService)
        {
            _jsonService = jsonService;
        }

        public IPlayerPropertiesPayload GetPropertiesPayload()
        {
            var payload = new PlayerPropertiesPayload();
            payload.Properties = new List<IPlayerPropertyPayload>();

            foreach (var key in _properties.Keys)
            {
                // Null values are left out, since they have no type to record, so a null entry
                // does not survive an export and import.
                if (null == _properties[key])
                {
                    continue;
                }

                var type = _properties[key].GetType();
                var propKeyVal = new PlayerPropertyPayload();
                propKeyVal.Key = key;
                // ImportPropertiesPayload needs the assembly-qualified name so that Type.GetType
                // can find the type again.
                propKeyVal.Type = type.AssemblyQualifiedName;
                propKeyVal.Value = _jsonService.Serialize(_properties[key]);

                payload.Properties.Add(propKeyVal);
            }

            return payload;
        }
        
        public void Decrement(string key, float value)
        {
            if (!_properties.TryGetValue(key, out var val) || val == null)
            {
                val = 0f;
            }

            // Wide types stay as double; everything else, including int, becomes float. E.g. a
            // stored int 5 minus 1.5 stores float 3.5, so the key's type changes from int to
            // float.
            if (val is long || val is ulong || val is double)
            {
                val = Convert.ToDouble(val) - value;
            }
            else
            {
                val = Convert.ToSingle(val) - value;
            }
            
            Set(key, val);
        }
        
        public void Decrement(string key, int value)
        {
            if (!_properties.TryGetValue(key, out var val) || val == null)
            {
                val = 0;
            }

            // A double or float keeps its type. Long and uint widen to long, ulong stays ulong
            // with the delta cast to ulong, and anything else, such as int, goes through
            // Convert.ToInt32. E.g. uint 4 minus 1 stores long 3.
            if (val is double)
            {
                val = (double) val - value;
            }
            else if (val is float)
            {
                val = (float) val - value;
            }
            else if (val is long || val is uint)
            {
                val = Convert.ToInt64(val) - value;
            }
            else if (val is ulong)
            {
                val = Convert.ToUInt64(val) - (ulong) value;
            }
            else
            {
                val = Convert.ToInt32(val) - value;
            }
            
            Set(key, val);
        }

        public object Get(string key)
        {
            if (_properties.ContainsKey(key))
            {
                return _properties[key];
            }

            return null;
        }

        /// <summary>
        /// For int, long, float and double the stored value is converted, so a value saved as long
        /// or double can be read as int. Convert rounds to even, e.g. 2.5 read as int gives 2. Any
        /// other T is cast directly and must match the stored type.
        /// </summary>
        public T Get<T>(string key, T defaultValue = default)
        {
            if (_properties.ContainsKey(key))
            {
                object val;
                if (typeof(T) == typeof(int))
                {
                    val = Convert.ToInt32(_properties[key]);
                }
                else if (typeof(T) == typeof(long))
                {
                    val = Convert.ToInt64(_properties[key]);
                }
                else if (typeof(T) == typeof(float))
                {
                    val = Convert.ToSingle(_properties[key]);
                }
                else if (typeof(T) == typeof(double))
                {
                    val = Convert.ToDouble(_properties[key]);
                }
                else
                {
                    val = _properties[key];
                }

                return (T) val;
            }
            else
            {
                // A missing key is not just answered with the default: the default is stored under
                // the key, so HasKey returns true afterwards.
                _properties.Add(key, defaultValue);
            }

            return (T) _properties[key];
        }



        public void Increment(string key, float value)
        {
            if (!_properties.TryGetValue(key, out var val) || val == null)
            {
                val = 0f;
            }
            
            // E.g. float 0.5 plus 1 gives float 1.5, while long 10 plus 0.5 gives double 10.5.
            if (val is long || val is ulong || val is double)
            {
                val = Convert.ToDouble(val) + value;
            }
            else
            {
                val = Convert.ToSingle(val) + value;
            }
            
            Set(key, val);
        }
        
        public void Increment(string key, int value)
        {
            if (!_properties.TryGetValue(key, out var val) || val == null)
            {
                // Uses the same type rules as Decrement(int); e.g. a missing key plus 2 stores int
                // 2.
                val = 0;
            }

            if (val is double)
            {
                val = (double) val + value;
            }
            else if (val is float)
            {
                val = (float) val + value;
            }
            else if (val is long || val is uint)
            {
                val = Convert.ToInt64(val) + value;
            }
            else if (val is ulong)
            {
                val = Convert.ToUInt64(val) + (ulong) value;
            }
            else
            {
                val = Convert.ToInt32(val) + value;
            }

            Set(key, val);
        }

        public void Set<T>(string key, T value)
        {
            // Boxes the value and goes through the same key checks as the object overload.
            Set(key, (object) value);
        }

        public void Set(string key, object value)
        {
            if (null == key)
            {
                throw new ArgumentNullException("key", "PlayerProperties: key is null!");
            }
            else if (key == string.Empty)
            {
                throw new ArgumentException("PlayerProperties: key is empty!");
            }
            // Adds or overwrites. A null value is stored as is, and Increment and Decrement count
            // it as zero.
            if (!_properties.ContainsKey(key))
            {
                _properties.Add(key, value);
            }
            else
            {
                _properties[key] = value;
            }
        }

        public void ImportPropertiesPayload(IPlayerPropertiesPayload playerPropertiesPayload)
        {
            if (playerPropertiesPayload?.Properties != null)
            {
                foreach (var prop in playerPropertiesPayload.Properties)
                {
                    // Entries whose type name no longer resolves are skipped. Nothing is cleared
                    // first, so existing keys that are not in the payload are kept.
                    var type = Type.GetType(prop.Type);
                    if (type != null)
                    {
                        Set(prop.Key, _jsonService.Deserialize(prop.Value, type));
                    }
                }
            }
        }

        public void Clear()
        {
            _properties.Clear();
        }

        public bool HasKey(string key)
        {
            return _properties.ContainsKey(key);
        }
    }
}
