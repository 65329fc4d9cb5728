/*
 * Deserialized level data listing correct and incorrect word tiles along with speed settings.
 * WordTileDatas puts all correct entries before the incorrect ones, and LoopCount is their total.
 */
using System;
using System.Linq;
using CYDAVIK.WordLayouts.Widgets.TimedWordID.WordTile;
using Newtonsoft.Json;

namespace CYDAVIK.WordLayouts.Widgets.TimedWordID.Workspace
{
    [Serializable]
    public sealed class TimedWordIDWorkspaceData
    {
        [JsonProperty("Speed")]
        private int _speed;

        [JsonProperty("SpeedMultiplier")]
        private int _speedMultiplier;

        [JsonProperty]
        public int CorrectCount { get; private set; } = 3;

        [JsonIgnore]
        public WordTileData[] WordTileDatas =>
            CorrectWordTileDatas.Concat(IncorrectWordTileDatas).ToArray();

        [JsonProperty]
        public WordTileData[] CorrectWordTileDatas { get; private set; }
        /// <summary>
        /// Reads the JSON key WordTileDatas; the C# property of that name is the computed combined
        /// list.
        /// </summary>
        [JsonProperty("WordTileDatas")]
        public WordTileData[] IncorrectWordTileDatas { get; private set; }

        /// <summary>
        /// Values below 1, including 0 from a missing key, become 1.
        /// </summary>
        [JsonIgnore]
        public float Speed => Math.Max(1, _speed);

        [JsonIgnore]
        public float SpeedMultiplier => Math.Max(1, _speedMultiplier);

        [JsonIgnore]
        public int LoopCount => WordTileDatas.Length;

        public void PadCorrectWordTileDatas()
        {
            // Replaces the correct list with CorrectCount references to its first entry, and
            // throws when that list is empty. With CorrectCount 3 and two incorrect tiles,
            // LoopCount becomes 5.
            var correctWordTileData = CorrectWordTileDatas[0];

            CorrectWordTileDatas = new WordTileData[CorrectCount];

            for (var i = 0; i < CorrectCount; i++)
            {
                CorrectWordTileDatas[i] = correctWordTileData;
            }
        }
    }
}
