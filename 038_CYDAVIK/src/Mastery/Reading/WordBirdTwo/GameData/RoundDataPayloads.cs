using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.Actions;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    [Serializable]
    internal class RoundDataPayload
    {
        /*
         * Action type for the current round that is being played.
         */
        public GameplayActionType Action;

        /*
         * Word that will be shown at the end of the round
         */
        public string Word;

        /*
         * Word Blended sizing
         */
        public WordBirdConstants.TileSize BlendedWordSize;

        /*
         * A set of rules for how tiles will be blended together to make the final word.
         */
        public List<WordBlendingRule> WordBlendingSequence;

        /*
         * The list of tiles on the trays that the player will be interacting with.
         */
        public List<WordBirdTileData> Tray;
        
        /*
         * The list of tiles on the tile board that the player will be interacting with.
         * these are the answer choices the player selects from.
         */
        public List<WordBirdTileData> Choices;

        /*
         * The correct answer is the list of phonemes required to make the right answer.
         */
        public List<WordBirdTileData> CorrectAnswer;

        /*
         * May be configurable per-word, ie. "schwa"
         */
        public float TileFontSize;

        /*
         * Animal letter scales
         */
        public float AnimalLetterScale;

        /*
         * Animal letter spacing
         */
        public float AnimalLetterSpacing;
        
        /*
         * Animal letter y offset
         */
        public float AnimalLetterYOffset;
    }
    
    [Serializable]
    internal class WordBirdTileData
    {
        public string Letter;
        public string Phoneme;
        public bool HasElongatedPhoneme;
        public WordBirdConstants.TileSize Size;
    }

    [Serializable]
    internal class WordBlendingRule
    {
        /*
         * Dictates how the letters should be blended together.
         * left to right, in order is the simple way to say it.
         */
        public WordBlendingStyle WordBlendingStyle;

        /*
         * Index that tells the player where to stop the slider during the blending sequence.
         */
        public int SliderEndIndex;

        /*
         * Added phonemes for partial blending.
         * Example: Cat, here "cat" should be created but we should play "ca(t)". The t isn't played
         * but will be shown at the end of the round.
         */
        public int PartialBlendingAddedPhonemeCount;
        
        /// <summary>
        /// Whether the blending step for this rule uses the slider.
        /// </summary>
        public bool UseSlider;
    }
}
