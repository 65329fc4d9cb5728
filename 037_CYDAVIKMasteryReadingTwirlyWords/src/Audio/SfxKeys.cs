/*
 * Holds a flat set of string keys, one per named sound effect, read from and written to JSON by
 * Newtonsoft.Json. Every property is a public read-write string, so a JSON document that lacks an
 * entry leaves that property null.
 */
using Newtonsoft.Json;
using System;

namespace CYDAVIK.Mastery.Reading.TwirlyWords.Audio
{
    [Serializable]
    internal class SFXKeys
    {
        /// <summary>
        /// With no name argument, JsonProperty maps each property to a JSON member of the same
        /// name, so renaming a property changes the key it reads and writes.
        /// </summary>
        [JsonProperty]
        public string SfxIntroPractice { get; set; }

        [JsonProperty]
        public string SfxAnimalCelebration { get; set; }

        [JsonProperty]
        public string SfxButtonPressWrong { get; set; }

        [JsonProperty]
        public string SfxButtonPressCorrect { get; set; }

        [JsonProperty]
        public string SfxButtonReveal { get; set; }

        [JsonProperty]
        public string SfxCorrectBaw { get; set; }

        [JsonProperty]
        public string SfxMascotTap { get; set; }

        [JsonProperty]
        public string SfxTilePickup { get; set; }

        [JsonProperty]
        public string SfxTileDrop { get; set; }

        /// <summary>
        /// Four numbered tile-move keys sit side by side; nothing in this class chooses among them.
        /// </summary>
        [JsonProperty]
        public string SfxTileMove1 { get; set; }

        [JsonProperty]
        public string SfxTileMove2 { get; set; }

        [JsonProperty]
        public string SfxTileMove3 { get; set; }

        [JsonProperty]
        public string SfxTileMove4 { get; set; }

        [JsonProperty]
        public string SfxTilesExit { get; set; }

        [JsonProperty]
        public string SfxCheckmarkSpawn { get; set; }

        [JsonProperty]
        public string SfxExtendedPlayWin { get; set; }

        [JsonProperty]
        public string SfxExtendedPlayLose { get; set; }

        [JsonProperty]
        public string SfxPhotoSequenceIntro { get; set; }

        [JsonProperty]
        public string SfxPhotoChange { get; set; }

        [JsonProperty]
        public string SfxScoreboardFlip { get; set; }
    }
}
