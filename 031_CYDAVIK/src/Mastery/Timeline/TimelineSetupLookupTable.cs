/*
 * Asset holding a flat list of lookup references, each a key with a reference type, searchable by
 * key or by type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    /// <summary>
    /// Creates a Database that connects TimelineSetupReferences with a bucket of keys
    /// </summary>
    [CreateAssetMenu(menuName = "Studio Example/Reading/Timeline/Timeline Setup Lookup Table")]
    public class TimelineSetupLookupTable : ScriptableObject
    {
        [SerializeField]
        List<TimelineLookupReference> _keys = new List<TimelineLookupReference>();

        public List<TimelineLookupReference> Keys { get => _keys; set => _keys = value; }

        /// <summary>
        /// Linear scan that returns the first entry whose key matches exactly, or null if none
        /// does.
        /// </summary>
        public TimelineLookupReference GetByKey(string keyName)
        {
            foreach (TimelineLookupReference item in _keys)
            {
                if (item.Key == keyName)
                {
                    return item;
                }
            }
            return null;
        }

        public List<string> GetListOfType(TimelineReferenceType referenceType, bool includeNone = true)
        {
            List<string> returnList = new List<string>();
            foreach (TimelineLookupReference item in _keys)
            {
                if (item.Type == referenceType)
                {
                    returnList.Add(item.Key);
                }
            }

            // Sorting happens before the insert, so "None" stays first; for example, Animator keys
            // Zed and Ann give None, Ann, Zed.
            returnList.Sort();
            if (includeNone)
            {
                returnList.Insert(0, "None");
            }

            return returnList;
        }
    }
}
