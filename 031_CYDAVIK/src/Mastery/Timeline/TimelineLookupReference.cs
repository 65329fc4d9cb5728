using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    /// <summary>
    /// Used to hold a timeline's objects so that they can be spawned easily.
    /// </summary>
    [Serializable]
    public class TimelineLookupReference
    {
        [SerializeField]
        string _key;
        [SerializeField]
        TimelineReferenceType _type;

        public string Key { get => _key; set => _key = value; }
        public TimelineReferenceType Type { get => _type; set => _type = value; }

        /// <summary>
        /// Takes a snapshot of the key and type; later changes to the setup reference do not carry
        /// over.
        /// </summary>
        public TimelineLookupReference(TimelineSetupReference setupReference)
        {
            Key = setupReference.Key;
            Type = setupReference.Type;
        }
    }
}
