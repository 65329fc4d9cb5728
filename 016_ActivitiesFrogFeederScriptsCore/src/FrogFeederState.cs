/*
 * Holds the player's mutable position: round, question, attempt count, selected word and an
 * inactivity-feedback flag. SetRound and IncrementQuestion reset the per-question fields. Video
 * rounds are counted as they are entered, so the default-round index skips them.
 */
namespace Activities.FrogFeeder.Scripts.Core
{
    public class FrogFeederState
    {
        private int _videoRoundsPassed;

        /// <summary>
        /// Example: with rounds [video, normal], entering round 0 makes this -1, and entering round
        /// 1 makes it 0.
        /// </summary>
        public int CurrentDefaultRoundIndex => CurrentRoundIndex - _videoRoundsPassed;
        public int CurrentRoundIndex { get; private set; }
        public int CurrentQuestionIndex { get; private set; }
        public WordData CurrentChoiceWord { get; private set; }
        public int CurrentQuestionAttempt { get; private set; }
        public bool HasGivenInactiveFeedback { get; private set; }

        /// <summary>
        /// The index is bumped first, then SetRound reassigns it and resets the question, attempt,
        /// choice and feedback flag.
        /// </summary>
        public void IncrementRound(bool isVideoRound)
        {
            CurrentRoundIndex++;
            SetRound(CurrentRoundIndex, isVideoRound);
        }

        public void SetRound(int roundIndex, bool isVideoRound)
        {
            if (isVideoRound)
            {
                _videoRoundsPassed++;
            }
            CurrentRoundIndex = roundIndex;
            CurrentQuestionIndex = 0;
            CurrentQuestionAttempt = 0;
            CurrentChoiceWord = null;
            HasGivenInactiveFeedback = false;
        }

        public void IncrementQuestion()
        {
            CurrentQuestionIndex++;
            CurrentQuestionAttempt = 0;
            CurrentChoiceWord = null;
            HasGivenInactiveFeedback = false;
        }

        /// <summary>
        /// ConfirmedChoice calls this before judging, so the first confirm sees attempt 1.
        /// </summary>
        public void AttemptQuestion()
        {
            CurrentQuestionAttempt++;
        }

        public void SetChoiceWord(WordData word)
        {
            CurrentChoiceWord = word;
        }

        public void SetHasGivenInactiveFeedback()
        {
            HasGivenInactiveFeedback = true;
        }
    }
}
