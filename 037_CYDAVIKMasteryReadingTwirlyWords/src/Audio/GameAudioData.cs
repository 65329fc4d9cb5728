/*
 * Deserialisation model for the game's audio keys: the top level groups narrator lines per
 * activity mode plus shared, music and sound-effect keys, and each group is a flat set of string
 * properties. The setters are public, so keys can also be assigned after loading, and a key
 * missing from the JSON stays null. Keys ending in Format are templates; the others are used as
 * they stand.
 */
using Newtonsoft.Json;
using System;

namespace CYDAVIK.Mastery.Reading.TwirlyWords.Audio
{
    /// <summary>
    /// The game's audio keys, read from the content set's "GameAudioData" JSON; a format key takes
    /// the word, letter or count with string.Format.
    /// </summary>
    [Serializable]
    internal class GameAudioData
    {
        [JsonProperty]
        public NarratorVOBAWKeys NarratorVOBAWKeys { get; set; }

        [JsonProperty]
        public NarratorVOITWKeys NarratorVOITWKeys { get; set; }

        [JsonProperty]
        public NarratorVOWAFBKeys NarratorVOWAFBKeys { get; set; }

        [JsonProperty]
        public NarratorVOSharedKeys NarratorVOSharedKeys { get; set; }

        [JsonProperty]
        public MusicKeys MusicKeys { get; set; }

        /// <summary>
        /// TwirlyWordsTile reads its pickup and drop sounds from this group.
        /// </summary>
        [JsonProperty]
        public SFXKeys SFXKeys { get; set; }
    }

    [Serializable]
    internal class NarratorVOBAWKeys
    {
        /// <summary>
        /// Filled through string.Format: a template with no placeholder ignores the argument, and
        /// one asking for more arguments than are passed throws FormatException.
        /// </summary>
        [JsonProperty]
        public string NarrBawDragHereFormat { get; set; }

        /// <summary>
        /// The one-tile and several-tile prompts are separate keys rather than one template that
        /// takes a count.
        /// </summary>
        [JsonProperty]
        public string NarrBawDragTheTileToMakeTheWordFormat { get; set; }

        [JsonProperty]
        public string NarrBawDragTheTilesToMakeTheWordFormat { get; set; }

        [JsonProperty]
        public string NarrBawGreat { get; set; }

        [JsonProperty]
        public string NarrBawGreatNowTapHereForTheNextWord { get; set; }

        [JsonProperty]
        public string NarrBawLookAtSaysItsNameFormat { get; set; }

        [JsonProperty]
        public string NarrBawPracticePromptAre { get; set; }

        [JsonProperty]
        public string NarrBawThatsRightNowTapHere { get; set; }

        [JsonProperty]
        public string NarrBawWhatsThatWord { get; set; }

        [JsonProperty]
        public string NarrBawYouDidIt { get; set; }

        [JsonProperty]
        public string NarrRoundIntro { get; set; }
    }

    [Serializable]
    internal class NarratorVOITWKeys
    {
        [JsonProperty]
        public string NarrGeneralKeepGoing { get; set; }

        [JsonProperty]
        public string NarrItwFindTheWordFormat { get; set; }

        [JsonProperty]
        public string NarrItwGetReady { get; set; }

        [JsonProperty]
        public string NarrItwGo { get; set; }

        [JsonProperty]
        public string NarrItwNiceWork { get; set; }

        [JsonProperty]
        public string NarrItwTapTheButtonWhenYouSeeTheWordFormat { get; set; }

        [JsonProperty]
        public string NarrItwTimesAndYouWinFormat { get; set; }
    }

    [Serializable]
    internal class NarratorVOWAFBKeys
    {
        [JsonProperty]
        public string NarrBawWafbDragToTheCarouselFormat1 { get; set; }

        [JsonProperty]
        public string NarrBawWafbListen { get; set; }

        [JsonProperty]
        public string NarrItwWafbGreatLetsTryAnother { get; set; }

        [JsonProperty]
        public string NarrItwWafbTryAgainTapTheButtonWhenYouSeeTheWordFormat { get; set; }

        [JsonProperty]
        public string NarrItwWafbUhOh { get; set; }
    }

    [Serializable]
    internal class NarratorVOSharedKeys
    {
        /// <summary>
        /// The elongated and segmented templates sit in the shared group rather than in any mode's
        /// group.
        /// </summary>
        [JsonProperty]
        public string NarrElongatedFormat { get; set; }

        [JsonProperty]
        public string NarrElongatedSegmentedFormat { get; set; }

        [JsonProperty]
        public string NarrNormalYayYouEarnedASpecialPhoto { get; set; }
    }

    /// <summary>
    /// Holds a single key, unlike the narrator groups.
    /// </summary>
    [Serializable]
    internal class MusicKeys
    {
        [JsonProperty]
        public string Music { get; set; }
    }
}
