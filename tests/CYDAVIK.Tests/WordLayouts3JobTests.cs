using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The word-layout template rounds WordFamily, LetterSoundCorrespondence and SelectAnswerPretest (070 on 061/063)
    /// opened from the hub's boxes by host/inputs/word-family.txt, letter-sound.txt and select-answer-pretest.txt (and
    /// select-answer-pretest-tap-during-feedback.txt): each
    /// workspace judges a wrong answer wrong (score 0 and its wrong-answer feedback) and the right one right (score 1 and
    /// its correct-answer feedback); the activity then ends on the server once and the wrap-up (none for a pretest) and
    /// the hub follow.
    /// </summary>
    [Collection("EngineLoop")]
    public class WordLayouts3JobTests : HostJobTests
    {
        [Fact]
        public void WordFamilyJudgesHatForCatWrongThenBuildsCatAndHat()
        {
            BackendServer server = Run("word-family", out string log);

            // "h" + "at" asked as "cat": the first wrong-answer feedback, then "cat" is asked again; "c" joins it, then "hat"
            // ends the family, read back whole.
            AssertInOrder(log, "audio WordLayouts3_ph_h", "audio WordFamiliesBuilder_WAF1_Global", "audio WordLayouts3_vo_build_cat",
                "audio WordLayouts3_ph_c", "audio WordLayouts3_vo_cat", "audio WordLayouts3_vo_build_hat", "audio WordLayouts3_vo_hat",
                "audio WordFamiliesBuilder_WAF3_Dataset_2a");
            AssertScoresAndEnd(server, log, "7301", new[] { "0/0", "1/1" }, true);
        }

        [Fact]
        public void LetterSoundCorrespondenceJudgesTheMBlurtOnSWrongAndOnMRight()
        {
            BackendServer server = Run("letter-sound", out string log);

            AssertInOrder(log, "audio SFXIncorrectSubmit", "audio LetterSoundCorrespondence_WAF1_Global", "audio SFXCorrectSubmit",
                "audio WordLayouts3_vo_chant_m");
            AssertScoresAndEnd(server, log, "7302", new[] { "0/0", "1/1" }, true);
        }

        [Fact]
        public void SelectAnswerPretestMovesOnAfterAWrongPickWithoutRetryAndGoesStraightToTheHub()
        {
            BackendServer server = Run("select-answer-pretest", out string log);

            // The dog picked for "cat": its feedback, then the next round at once (a pretest does not retry); the sun for "sun".
            AssertInOrder(log, "audio WordLayouts3_vo_dog", "audio WordLayouts3_vo_pretest_feedback_cat", "audio WordLayouts3_vo_pretest_find_sun",
                "audio WordLayouts3_vo_sun", "audio WordLayouts3_vo_pretest_feedback_sun");
            AssertScoresAndEnd(server, log, "7303", new[] { "0/0", "0/1" }, false);
        }

        [Fact]
        public void SelectAnswerPretestTakesNoTapWhileTheRightAnswerIsHighlightedAndItsFeedbackPlays()
        {
            BackendServer server = Run("select-answer-pretest-tap-during-feedback", out string log);

            // The moon tapped right after the sun is submitted is not picked (its word is not said); the sun's feedback plays.
            AssertInOrder(log, "audio WordLayouts3_vo_sun", "[host] > tap Moon", "audio WordLayouts3_vo_pretest_feedback_sun");
            Assert.DoesNotContain("audio WordLayouts3_vo_moon", log);
            AssertScoresAndEnd(server, log, "7303", new[] { "0/0", "0/1" }, false);
        }


        private static void AssertScoresAndEnd(BackendServer server, string log, string activityId, string[] attemptScores, bool wrapUp)
        {
            JObject[] scores;
            lock (server.Calls)
            {
                scores = server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring").ToArray();
            }
            Assert.Equal(attemptScores, scores.Select(e => $"{e["data"]["scoring_info"]["attempt_index"]}/{e["data"]["scoring_info"]["score"]}"));

            JObject end = AssertEndedOnceThenWrapUpAndHub(server, log, activityId, wrapUp);
            Assert.Equal(attemptScores.Length, end["scoring_summary"].Count(e => (string)e["type"] == "activity.scoring"));
        }
    }
}
