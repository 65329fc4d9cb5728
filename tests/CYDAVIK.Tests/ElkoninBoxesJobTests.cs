using System;
using System.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The Elkonin boxes games opened from their hub boxes by the host: single guided (CID 40974,
    /// host/inputs/elkonin-boxes.txt) and word unguided (CID 40975, host/inputs/elkonin-boxes-word.txt). Each judges the
    /// wrong answers and the right ones, records the rounds, ends the activity on the server once, then the wrap-up screen
    /// and the hub show.
    /// </summary>
    [Collection("EngineLoop")]
    public class ElkoninBoxesJobTests : HostJobTests
    {
        [Fact]
        public void SingleGuidedAWrongSoundInTheAskedBoxIsSentBackTheRightOnesPassTheLevel()
        {
            BackendServer server = Run("elkonin-boxes", out string log);

            int wrong = log.IndexOf("{\"is_correct\":false,\"submit_type\":\"FirstAttempt\",\"answer_value\":[\"/a/\"],\"target_value\":[\"/a/\",\"/t/\"]", StringComparison.Ordinal);
            int feedback = log.IndexOf("\"feedback_name\":\"ListenThenDragSound\",\"feedback_level\":1", StringComparison.Ordinal);
            int right = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"FirstAttempt\",\"answer_value\":[\"/a/\",\"/t/\"]", StringComparison.Ordinal);
            int second = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"FirstAttempt\",\"answer_value\":[\"/u/\",\"/p/\"]", StringComparison.Ordinal);
            Assert.True(feedback > 0 && wrong > 0 && right > Math.Max(wrong, feedback) && second > right);
            Assert.Contains("Round data added: {\"word_id\":\"at\",\"answer\":[\"/a/\",\"/t/\"],\"action\":1,\"position\":1,\"attempts\":[{\"selected_phonemes\":[\"/a/\"]},{\"selected_phonemes\":[\"/t/\"]}]}", log);
            Assert.Contains(AssertEndedOnceThenWrapUpAndHub(server, log, "40974")["scoring_summary"], e => (string)e["type"] == "activity.complete");
        }

        [Fact]
        public void WordUnguidedWrongWordsGetEachLevelOfHelpThenTheHelpedWordIsRightAndTheLevelEnds()
        {
            BackendServer server = Run("elkonin-boxes-word", out string log);

            // Each word: the boxes filled in the blurts' shuffled order are judged wrong three times, with help levels 1 to 3;
            // the word made with the helping hand is judged right.
            int level1 = log.IndexOf("\"feedback_name\":\"DragSoundsInOrder\",\"feedback_level\":1", StringComparison.Ordinal);
            int level2 = log.IndexOf("\"feedback_name\":\"ListenThenDragSoundsInOrder\",\"feedback_level\":2", StringComparison.Ordinal);
            int level3 = log.IndexOf("\"feedback_name\":\"DragSoundsWithHelpingHand\",\"feedback_level\":3", StringComparison.Ordinal);
            int cat = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"Wrong\",\"answer_value\":[\"/k/\",\"/a/\",\"/t/\"]", StringComparison.Ordinal);
            int sun = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"Wrong\",\"answer_value\":[\"/s/\",\"/u/\",\"/n/\"]", StringComparison.Ordinal);
            Assert.True(level1 > 0 && level2 > level1 && level3 > level2 && cat > level3 && sun > cat);
            Assert.Equal(6, log.Split("{\"is_correct\":false,").Length - 1);
            Assert.Matches("Round data added: \\{\"word_id\":\"cat\",\"answer\":\\[\"/k/\",\"/a/\",\"/t/\"\\],\"action\":3,\"position\":0,\"attempts\":\\[(\\{\"selected_phonemes\":\\[[^]]*\\]\\},){3}\\{\"selected_phonemes\":\\[\"/k/\",\"/a/\",\"/t/\"\\]\\}\\]\\}", log);
            Assert.Equal(2, log.Split("\"trigger_type\":\"UnitEnd_Round\",\"scaffolding\":true,\"attempts\":4").Length - 1);
            Assert.Contains(AssertEndedOnceThenWrapUpAndHub(server, log, "40975")["scoring_summary"], e => (string)e["type"] == "activity.complete");
        }

        /// <summary>
        /// The single guided tutorial (CID 40979, host/inputs/elkonin-boxes-tutorial.txt) from the third hub box: its
        /// tutorial_isolate_phoneme round has each blurt touched in turn before the asked one may be dragged, and is judged
        /// right; the next word is judged wrong then right, the last right, and the level ends.
        /// </summary>
        [Fact]
        public void SingleGuidedTutorialHasEachBlurtTouchedThenTheAskedOneDraggedBeforeTheRoundsGoOn()
        {
            BackendServer server = Run("elkonin-boxes-tutorial", out string log);

            AssertInOrder(log, "\"unit_name_seq\":\"tutorial_round_0\"", "\"prompt_name\":\"IP_TapBlurts\"", "\"prompt_name\":\"IP_DragBlurt\"",
                "Round data added: {\"word_id\":\"at\",\"answer\":[\"/a/\",\"/t/\"],\"action\":0,\"position\":1,\"attempts\":[{\"selected_phonemes\":[\"/t/\"]}]}",
                "\"feedback_name\":\"ListenThenDragSound\",\"feedback_level\":1", "{\"is_correct\":false,\"submit_type\":\"FirstAttempt\",\"answer_value\":[\"/u/\"]",
                "{\"is_correct\":true,\"submit_type\":\"FirstAttempt\",\"answer_value\":[\"/u/\",\"/p/\"]",
                "Round data added: {\"word_id\":\"at\",\"answer\":[\"/a/\",\"/t/\"],\"action\":1,\"position\":0");
            Assert.Contains(AssertEndedOnceThenWrapUpAndHub(server, log, "40979")["scoring_summary"], e => (string)e["type"] == "activity.complete");
        }
    }
}
