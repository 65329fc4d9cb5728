/*
 * A string-to-component-list dictionary that Unity can serialize. Before serializing, it copies
 * its entries into parallel key and value lists; after deserializing, it rebuilds itself from
 * those lists, which are matched by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    [System.Serializable]
    public class WebFormLinkerDictionary : Dictionary<string, List<Component>>, ISerializationCallbackReceiver
    {
        [SerializeField] List<string> keys = new List<string>();
        [SerializeField] List<List<Component>> values = new List<List<Component>>();

        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();
            foreach (KeyValuePair<string, List<Component>> pair in this)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        public void OnAfterDeserialize()
        {
            this.Clear();

            // Unequal counts would pair keys with the wrong values, so it throws instead of
            // rebuilding.
            if (keys.Count != values.Count)
                throw new Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));

            for (int i = 0; i < keys.Count; i++)
                this.Add(keys[i], values[i]);
        }
    }
}
