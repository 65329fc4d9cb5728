/*
 * Holds nine single-string keys for the end of a level, each assigned once by the constructor. The
 * class has no arrays and no logic.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided.VoKeys
{
    internal class LevelOutroVoKeys
    {
        #region Members

        public string YouDidIt { get; private set; }

        public string FilledAllCards { get; private set; }

        public string WonGame { get; private set; }

        public string WayToGo { get; private set; }

        public string OutOfBones { get; private set; }

        public string HowYouDid { get; private set; }

        /// <summary>
        /// The name marks this as a format key, but the class stores it unformatted and leaves any
        /// substitution to whatever reads it.
        /// </summary>
        public string EarnedCountCardsFormat { get; private set; }

        public string GoodTry { get; private set; }

        public string KeepPracticing { get; private set; }

        #endregion Members

        #region Methods

        /// <summary>
        /// Each argument goes straight to its matching property, with no null or empty checks.
        /// </summary>
        public LevelOutroVoKeys(
            string youDidIt,
            string filledAllCards,
            string wonGame,
            string wayToGo,
            string outOfBones,
            string howYouDid,
            string earnedCountCardsFormat,
            string goodTry,
            string keepPracticing)
        {
            YouDidIt = youDidIt;
            FilledAllCards = filledAllCards;
            WonGame = wonGame;
            WayToGo = wayToGo;
            OutOfBones = outOfBones;
            HowYouDid = howYouDid;
            EarnedCountCardsFormat = earnedCountCardsFormat;
            GoodTry = goodTry;
            KeepPracticing = keepPracticing;
        }

        #endregion Methods
    }
}
