/*
 * Holds tutorial keys: twelve single strings and three string arrays. Two of the strings and two
 * of the arrays are named as formats. All are assigned once in the constructor and cannot be
 * replaced from outside afterwards. The class stores keys only and does no formatting.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided.VoKeys
{
    internal class TutorialVoKeys
    {
         #region Members

        public string TheSoundsInWordFormat { get; private set; }

        public string SoundsAreMixed { get; private set; }

        public string ReadyQuestion { get; private set; }

        /// <summary>
        /// CanFindIndexSoundInWordFormats and IndexSoundInWordIsFormats are separate arrays, and
        /// nothing here requires them to have the same length.
        /// </summary>
        public string[] CanFindIndexSoundInWordFormats { get; private set; }

        public string[] IndexSoundInWordIsFormats { get; private set; }

        public string TapTheBlurtToFindSoundFormat { get; private set; }

        public string FoundIt { get; private set; }

        public string ThatsRight { get; private set; }

        public string NowTapCheckmark { get; private set; }

        public string EarnedFirstCard { get; private set; }

        public string NiceWork { get; private set; }

        public string FillAllSlots { get; private set; }

        public string BeforeRunOut { get; private set; }

        public string WinGame { get; private set; }

        /// <summary>
        /// A third independent array, also stored by reference rather than copied.
        /// </summary>
        public string[] ToTheIndexBoxKeys { get; private set; }

        #endregion Members

        #region Methods

        /// <summary>
        /// Assigns all fifteen arguments unchanged, so null or empty inputs are kept exactly as
        /// given.
        /// </summary>
        public TutorialVoKeys(
            string theSoundsInWordFormat,
            string soundsAreMixed,
            string readyQuestion,
            string[] canFindIndexSoundInWordFormats,
            string[] indexSoundInWordIsFormats,
            string tapTheBlurtToFindSoundFormat,
            string foundIt,
            string thatsRight,
            string nowTapCheckmark,
            string earnedFirstCard,
            string niceWork,
            string fillAllSlots,
            string beforeRunOut,
            string winGame,
            string[] toTheIndexBoxKeys)
        {
            TheSoundsInWordFormat = theSoundsInWordFormat;
            SoundsAreMixed = soundsAreMixed;
            ReadyQuestion = readyQuestion;
            CanFindIndexSoundInWordFormats = canFindIndexSoundInWordFormats;
            IndexSoundInWordIsFormats = indexSoundInWordIsFormats;
            TapTheBlurtToFindSoundFormat = tapTheBlurtToFindSoundFormat;
            FoundIt = foundIt;
            ThatsRight = thatsRight;
            NowTapCheckmark = nowTapCheckmark;
            EarnedFirstCard = earnedFirstCard;
            NiceWork = niceWork;
            FillAllSlots = fillAllSlots;
            BeforeRunOut = beforeRunOut;
            WinGame = winGame;
            ToTheIndexBoxKeys = toTheIndexBoxKeys;
        }

        #endregion Methods
    }
}
