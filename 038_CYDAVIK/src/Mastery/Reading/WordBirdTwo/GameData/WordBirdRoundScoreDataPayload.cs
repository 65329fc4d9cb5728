/*
 * Score record for one round: the target word and the words the player attempted, one entry per
 * attempt.
 */
using System;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    [Serializable]
    internal class WordBirdRoundScoreDataPayload
    {
        public string Word;
        public List<WordBirdAttemptDataPayload> Attempts;
    }

    [Serializable]
    internal class WordBirdAttemptDataPayload
    {
        public string AttemptedWord;
    }
}
