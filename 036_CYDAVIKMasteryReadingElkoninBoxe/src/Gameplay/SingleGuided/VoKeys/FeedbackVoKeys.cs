/*
 * Holds feedback keys as eight single strings and four string arrays, all set once by the
 * constructor and readable but not replaceable from outside afterwards. The class only stores keys
 * and does no lookup or checking of them.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided.VoKeys
{
    internal class FeedbackVoKeys
    {
        #region Members

        public string EarnedCard { get; private set; }

        public string GreatJob { get; private set; }

        public string KeepGoing { get; private set; }

        public string TryAnother { get; private set; }

        public string Oops { get; private set; }

        public string UhOhThatsNotRight { get; private set; }

        public string Listen { get; private set; }

        /// <summary>
        /// This and the next three members are arrays rather than single strings. The class puts no
        /// limit on their lengths and does not check them against one another.
        /// </summary>
        public string[] IsTheIndexSoundInWordPromptKeys { get; private set; }

        public string[] IsTheIndexSoundInWordFeedbackKeys { get; private set; }

        public string[] ListenToIndexSoundKeys { get; private set; }

        public string[] DragIndexSoundKeys { get; private set; }

        public string ToTheBox { get; private set; }

        #endregion Members

        #region Methods

        /// <summary>
        /// Assigns each argument unchanged, so null strings or null arrays are accepted and stored
        /// as null.
        /// </summary>
        public FeedbackVoKeys(
            string earnedCard,
            string greatJob,
            string keepGoing,
            string tryAnother,
            string oops,
            string uhOhThatsNotRight,
            string listen,
            string[] isTheIndexSoundInWordPromptKeys,
            string[] isTheIndexSoundInWordFeedbackKeys,
            string[] listenToIndexSoundKeys,
            string[] dragIndexSoundKeys,
            string toTheBox)
        {
            EarnedCard = earnedCard;
            GreatJob = greatJob;
            KeepGoing = keepGoing;
            TryAnother = tryAnother;
            Oops = oops;
            UhOhThatsNotRight = uhOhThatsNotRight;
            Listen = listen;
            IsTheIndexSoundInWordPromptKeys = isTheIndexSoundInWordPromptKeys;
            IsTheIndexSoundInWordFeedbackKeys = isTheIndexSoundInWordFeedbackKeys;
            ListenToIndexSoundKeys = listenToIndexSoundKeys;
            DragIndexSoundKeys = dragIndexSoundKeys;
            ToTheBox = toTheBox;
        }

        #endregion Methods
    }
}
