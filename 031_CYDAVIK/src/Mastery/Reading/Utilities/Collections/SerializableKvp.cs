using System;

namespace CYDAVIK.Mastery.Reading.Utilities.Collections
{
    /// <summary>
    /// A key/value pair Unity can serialize; concrete non-generic subclasses are the entries of a
    /// ScriptableDictionary.
    /// </summary>
    [Serializable]
    public class SerializableKvp<TKey, TValue>
    {
        public TKey Key;
        public TValue Value;
    }
}
