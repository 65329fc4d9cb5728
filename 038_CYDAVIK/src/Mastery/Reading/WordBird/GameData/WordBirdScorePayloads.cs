using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.WordBird.Gameplay.Actions;

namespace CYDAVIK.Mastery.Reading.WordBird.GameData
{
    /// <summary>
    /// One round's record sent with the end of the activity: the word asked, the round's action,
    /// the letters offered and every attempt made.
    /// </summary>
    [Serializable]
    internal class WordBirdEndActivityDataPayload
    {
        public string CorrectWord;
        public GameplayActionType Action;
        public string[] Letters;
        public string Letter;
        public string[] Distractors;
        public List<WordBirdAttemptDataPayload> Attempts;
    }

    /// <summary>
    /// One submitted answer: the tiles' combined string.
    /// </summary>
    [Serializable]
    internal class WordBirdAttemptDataPayload
    {
        public string AttemptedWord;
    }
}
