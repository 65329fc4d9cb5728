/*
 * Extends the blurt text data with a position index and a lock flag, used to seed each
 * ElkoninBlurtAnchor.
 */
using CYDAVIK.WordLayouts.BlurtComponents;
using Newtonsoft.Json;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin.BlurtComponents
{
    public class BlurtElkoninData : BlurtTextData
    {
        public BlurtElkoninData()
        {

        }

        public BlurtElkoninData(string text, string audioAddressableKey, string phoneme, int caPositionIndex)
        {
            Text = text;
            AudioAddressableKey = audioAddressableKey;
            Phoneme = phoneme;
            CAPositionIndex = caPositionIndex;
        }

        /// <summary>
        /// This is the only place IsLocked is set.
        /// </summary>
        public BlurtElkoninData(string text, string audioAddressableKey, string phoneme, int caPositionIndex, bool locked)
        {
            Text = text;
            AudioAddressableKey = audioAddressableKey;
            Phoneme = phoneme;
            CAPositionIndex = caPositionIndex;
            IsLocked = locked;
        }

        /// <summary>
        /// Without JsonProperty and with a private setter, Json.NET leaves this false when
        /// deserializing, so only the five-argument constructor can set it.
        /// </summary>
        public bool IsLocked { get; private set; }

        /// <summary>
        /// Written both to JSON and to Unity's serialized backing field.
        /// </summary>
        [JsonProperty]
        [field: SerializeField]
        public int CAPositionIndex { get; private set; }
    }
}
