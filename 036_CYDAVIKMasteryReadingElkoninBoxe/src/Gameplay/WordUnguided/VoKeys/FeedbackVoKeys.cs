/*
 * Groups the feedback voice-over keys for word-unguided play, assigned once through the
 * constructor and exposed through private setters.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.WordUnguided.VoKeys
{
    internal class FeedbackVoKeys
    {
        public string DoesntSoundRight { get; private set; }
        public string Oops { get; private set; }
        public string TryAgain { get; private set; }
        public string ListenToSoundsOf { get; private set; }
        public string DragSoundsInOrder { get; private set; }
        /// <summary>
        /// The array reference is stored as passed, so the private setter stops reassignment but
        /// not changes to its elements by anyone holding the same array.
        /// </summary>
        public string[] IsTheIndexSoundInFeedbackKeys { get; private set; }
        public string GreatJob { get; private set; }
        public string NotQuiteButFirstRight { get; private set; }

        /// <summary>
        /// No argument is validated; a null key or array is stored as given and fails only where it
        /// is used.
        /// </summary>
        public FeedbackVoKeys(string doesntSoundRight, 
                              string oops, 
                              string tryAgain, 
                              string listenToSoundsOf, 
                              string dragSoundsInOrder, 
                              string[] isTheIndexSoundInFeedbackKeys,
                              string greatJob,
                              string notQuiteButFirstRight)
        {
            DoesntSoundRight = doesntSoundRight;
            Oops = oops;
            TryAgain = tryAgain;
            ListenToSoundsOf = listenToSoundsOf;
            DragSoundsInOrder = dragSoundsInOrder;
            IsTheIndexSoundInFeedbackKeys = isTheIndexSoundInFeedbackKeys;
            GreatJob = greatJob;
            NotQuiteButFirstRight = notQuiteButFirstRight;
        }
    }
}
