using System;
using CYDAVIK.Reading.PhonemeService;
using Newtonsoft.Json;
using UnityEngine;

namespace CYDAVIK.WordLayouts.BlurtComponents
{
    /// <summary>
    /// serializable data that represents how the text should display
    /// </summary>
    [Serializable]
    public class BlurtTextData
    {
        public BlurtTextData()
        {
        }

        public BlurtTextData(string text, string audioAddressableKey)
        {
            this.Text = text;
            this.AudioAddressableKey = audioAddressableKey;
        }

        public BlurtTextData(string text, string audioAddressableKey, string phoneme)
        {
            this.Text = text;
            this.AudioAddressableKey = audioAddressableKey;
            this.Phoneme = phoneme;
        }

        [JsonProperty][field: SerializeField]
        public string Text { get; protected set; }

        [JsonProperty][field: SerializeField]
        public string Phoneme { get; protected set; }

        [JsonProperty("PhonemeMouthShape")]
        private PhonemeMouthShapeData _phonemeMouthShapeMouthShape;

        /// <summary>
        /// Never returns null: a missing mouth-shape entry yields a new empty object on each
        /// access, whose phoneme type is NA.
        /// </summary>
        [JsonIgnore]
        public PhonemeMouthShapeData PhonemeMouthShapeMouthShape => _phonemeMouthShapeMouthShape != null ? _phonemeMouthShapeMouthShape : new PhonemeMouthShapeData();

        [JsonProperty][field: SerializeField]
        public string AudioAddressableKey { get; protected set; }

        public class PhonemeMouthShapeData
        {
            [JsonProperty("phoneme")]
            public string PhonemeText { get; private set; }

            public PhonemeType PhonemeType
            {
                get
                {
                    // Empty or missing phoneme text maps to NA without consulting
                    // PhonemeSettings.
                    return String.IsNullOrEmpty(PhonemeText)
                        ? PhonemeType.NA
                        : PhonemeSettings.GetPhonemeTypeFromText(PhonemeText);
                }
            }
        }
    }
}
