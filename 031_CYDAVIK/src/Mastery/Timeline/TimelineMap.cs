/*
 * Serializable key and setup pairs are stored in a ScriptableObject asset and turned on demand
 * into a dictionary keyed by string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class TimelineSetupKeyPair
    {
        public string Key;
        public TimelineSetupData SetupData;
    }

    [CreateAssetMenu(fileName = "New_TimelineMap", menuName = "Sample Studio/Reading/Timeline/Create TimelineMap")]
    public class TimelineMap : ScriptableObject
    {
        [SerializeField] private List<TimelineSetupKeyPair> _timelineSetupKeypairs;

        /// <summary>
        /// Builds a new dictionary on each call. A duplicate key makes Add throw ArgumentException,
        /// and a null key throws ArgumentNullException.
        /// </summary>
        public Dictionary<string, TimelineSetupData> GetDictionary()
        {
            var returnDict = new Dictionary<string, TimelineSetupData>();

            foreach (var kp in _timelineSetupKeypairs)
            {
                returnDict.Add(kp.Key, kp.SetupData);
            }

            return returnDict;
        }
    }
}
