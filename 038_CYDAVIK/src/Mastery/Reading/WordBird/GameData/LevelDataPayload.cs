using System;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.WordBird.Gameplay.Actions;

namespace CYDAVIK.Mastery.Reading.WordBird.GameData
{
    /// <summary>
    /// The level's game data from the activity start: its rounds in play order.
    /// </summary>
    [Serializable]
    internal class LevelDataPayload : GameDataPayload
    {
        public RoundDataPayload[] Rounds;
    }

    /// <summary>
    /// One round: its action, the word to make, the letter tiles offered (Letters, or the single
    /// Letter) and the distractor tiles.
    /// </summary>
    [Serializable]
    internal class RoundDataPayload
    {
        public GameplayActionType Action;
        public string CorrectWord;
        public string[] Letters;
        public string Letter;
        public string[] Distractors;
    }
}
