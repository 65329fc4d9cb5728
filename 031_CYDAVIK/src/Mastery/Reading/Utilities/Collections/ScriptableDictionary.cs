using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Utilities.Collections
{
    /// <summary>
    /// An asset holding key/value entries in the order they were authored; lookups scan the entries,
    /// so reordering them (e.g. shuffling Entries) keeps lookups right.
    /// </summary>
    public class ScriptableDictionary<TEntry, TKey, TValue> : ScriptableObject
        where TEntry : SerializableKvp<TKey, TValue>
    {
        public TEntry[] Entries = new TEntry[0];

        /// <summary>
        /// The value of the first entry with the key; false and the default value when none has it.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            foreach (var entry in Entries)
            {
                if (EqualityComparer<TKey>.Default.Equals(entry.Key, key))
                {
                    value = entry.Value;
                    return true;
                }
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Throws when there are no entries.
        /// </summary>
        public TEntry GetRandom()
        {
            return Entries.RandomElement();
        }

        /// <summary>
        /// A random entry that passes the predicate; when none does, an entry that fails it.
        /// </summary>
        public TEntry GetRandomWhich(Func<TEntry, bool> predicate)
        {
            return Entries.RandomElementWhich(predicate);
        }
    }
}
