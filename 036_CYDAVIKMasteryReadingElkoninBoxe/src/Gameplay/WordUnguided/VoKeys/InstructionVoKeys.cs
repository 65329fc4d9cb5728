/*
 * Groups the instruction voice-over keys for word-unguided play; each is set once by the
 * constructor and is read-only from outside.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.WordUnguided.VoKeys
{
    internal class InstructionVoKeys
    {
        public string ThisTimePutAll { get; private set; }
        public string ReadyQuestion { get; private set; }
        public string FeedBonePrompt { get; private set; }
        /// <summary>
        /// FeedbackVoKeys also has a DragSoundsInOrder key. The two are separate values that may
        /// differ, so readers must pick the group they mean.
        /// </summary>
        public string DragSoundsInOrder { get; private set; }
        public string IfThinkTheseSounds { get; private set; }
        public string MakeTheWord { get; private set; }
        public string TapCheckmark { get; private set; }
        public string DragToBox { get; private set; }

        /// <summary>
        /// Eight string parameters taken by position; a swapped pair still compiles, so named
        /// arguments help keep each key on its own property.
        /// </summary>
        public InstructionVoKeys(string thisTimePutAll, 
                                 string readyQuestion, 
                                 string feedBonePrompt, 
                                 string dragSoundsInOrder, 
                                 string ifThinkTheseSounds, 
                                 string makeTheWord, 
                                 string tapCheckmark, 
                                 string dragToBox)
        {
            ThisTimePutAll = thisTimePutAll;
            ReadyQuestion = readyQuestion;
            FeedBonePrompt = feedBonePrompt;
            DragSoundsInOrder = dragSoundsInOrder;
            IfThinkTheseSounds = ifThinkTheseSounds;
            MakeTheWord = makeTheWord;
            TapCheckmark = tapCheckmark;
            DragToBox = dragToBox;
        }
    }
}
