/*
 * Groups instruction keys: eight single strings and two string arrays. Each is set once by the
 * constructor and exposed read-only to other classes.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided.VoKeys
{
    internal class InstructionVoKeys
    {
        #region Members

        public string RoundSetup1 { get; private set; }

        public string RoundSetup2 { get; private set; }

        public string RoundInstructions { get; private set; }

        public string ListenCarefully { get; private set; }

        /// <summary>
        /// Unlike most of the members around it, this one is an array. Nothing here ties its length
        /// to any other array.
        /// </summary>
        public string[] IndexSoundInWordQuestion { get; private set; }

        public string DragToBox { get; private set; }

        public string FeedBonePrompt1 { get; private set; }

        public string FeedBonePrompt2 { get; private set; }

        /// <summary>
        /// By name this array pairs with the single SubmitButtonInactivityEnd string, but the class
        /// keeps the two independent and checks neither.
        /// </summary>
        public string[] SubmitButtonInactivityStartIndex { get; private set; }

        public string SubmitButtonInactivityEnd { get; private set; }

        #endregion Members

        #region Methods

        /// <summary>
        /// Assigns each argument one to one. Array arguments are kept by reference, so later edits
        /// to the caller's arrays are visible here.
        /// </summary>
        public InstructionVoKeys(
            string roundSetup1,
            string roundSetup2,
            string roundInstructions,
            string listenCarefully,
            string[] indexSoundInWordQuestion,
            string dragToBox,
            string feedBonePrompt1,
            string feedBonePrompt2,
            string[] submitButtonInactivityStartIndex,
            string submitButtonInactivityEnd)
        {
            RoundSetup1 = roundSetup1;
            RoundSetup2 = roundSetup2;
            RoundInstructions = roundInstructions;
            ListenCarefully = listenCarefully;
            IndexSoundInWordQuestion = indexSoundInWordQuestion;
            DragToBox = dragToBox;
            FeedBonePrompt1 = feedBonePrompt1;
            FeedBonePrompt2 = feedBonePrompt2;
            SubmitButtonInactivityStartIndex = submitButtonInactivityStartIndex;
            SubmitButtonInactivityEnd = submitButtonInactivityEnd;
        }

        #endregion Methods
    }
}
