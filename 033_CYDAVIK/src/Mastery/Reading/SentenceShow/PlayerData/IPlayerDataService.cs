namespace CYDAVIK.Mastery.Reading.SentenceShow.PlayerData
{
    /// <summary>
    /// The player's place in the level: the current round's sentence and tiles, and how many
    /// rounds were passed. ResetForLevel runs once the level data is set; ResetForRound after each
    /// successful TryProceedToNextRound.
    /// </summary>
    internal interface IPlayerDataService
    {
        int RoundsCountInLevel { get; }
        int CurrentRoundIndex { get; }
        /// <summary>
        /// The round's words followed by its distractors.
        /// </summary>
        string[] TileWords { get; }
        /// <summary>
        /// The sentence's words without end punctuation, the first one capitalised.
        /// </summary>
        string[] CorrectAnswer { get; }
        /// <summary>
        /// The sentence in lower case with underscores, as the sentence's audio keys name it.
        /// </summary>
        string SentenceFormat { get; }
        string Punctuation { get; }
        int RoundsPassed { get; set; }
        int RoundsToPass { get; }
        string Action { get; }
        string Module { get; }
        string Sentence { get; }

        void ResetForLevel();
        void SetRoundsToPass(bool bossLevel);
        string[] SplitSentenceWithPunctuation();
        void ResetForRound();
        bool TryProceedToNextRound();
    }
}
