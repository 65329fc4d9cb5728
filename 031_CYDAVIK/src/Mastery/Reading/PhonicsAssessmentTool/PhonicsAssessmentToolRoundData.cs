/*
 * Serializable data for one assessment round, plus the tile and blending-rule types it lists. The
 * round classes read Word and WordBlendingSequence.
 */
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    [Serializable]
    public class PhonicsAssessmentToolRoundData
    {
        public RoundType RoundType;
        /// <summary>
        /// Compared case-sensitively to the tray letters joined in order when an answer is checked.
        /// </summary>
        public string Word;

        public int BlendedWordSize;
        /// <summary>
        /// SoundBlendingSequence plays one blend per entry, in list order.
        /// </summary>
        public List<WordBlendingRule> WordBlendingSequence;
        public List<WordBirdTileData> Tray;
        public List<WordBirdTileData> Choices;
        public List<WordBirdTileData> CorrectAnswer;
        public float TileFontSize;
        public float AnimalLetterScale;
        public float AnimalLetterSpacing;
        public float AnimalLetterYOffset;
    }

    [Serializable]
    public class WordBirdTileData
    {
        public string Letter;
        public string Phoneme;
        public bool HasElongatedPhoneme;
        public int Size;
    }

    [Serializable]
    public class WordBlendingRule
    {
        public WordBlendingStyle WordBlendingStyle;
        /// <summary>
        /// The wafb playback sets this to the tray tile count.
        /// </summary>
        public int SliderEndIndex;
        public int PartialBlendingAddedPhonemeCount;
        public bool UseSlider;
    }
}
