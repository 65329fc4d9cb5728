using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The word-layout template rounds (070 on 061/063) opened from the hub's boxes by host/inputs/word-builder.txt (and
    /// word-builder-play-then-submit.txt), sentence-builder.txt and sorting.txt: each round's workspace judges a wrong
    /// answer wrong (score 0, its first wrong-answer feedback, a retry) and the right one right (score 1, its
    /// correct-answer feedback); the one-round activity then ends on the server once, and the wrap-up and the hub follow.
    /// </summary>
    [Collection("EngineLoop")]
    public class WordLayoutsJobTests : HostJobTests
    {
        [Fact]
        public void WordBuilderJudgesTheTilesSpellingCotWrongAndCatRight()
        {
            BackendServer server = Run("word-builder", out string log);

            AssertWrongThenRightThenEnd(server, log, "7001", "audio WordBuilder_WAF1_Global", "audio WordBuilder_CAF_Global");
        }

        [Fact]
        public void WordBuilderSubmittedWhileThePlayButtonReadsStopsTheReadingAndKeepsTheTilesLockedThroughTheFeedback()
        {
            BackendServer server = Run("word-builder-play-then-submit", out string log);

            // The check stops the reading without an error, and the tile dragged during the feedback is not picked up.
            Assert.DoesNotContain("OperationCanceledException", log);
            int drag = log.IndexOf("[host] > drag Tile0#* Slot3", StringComparison.Ordinal);
            Assert.True(drag > 0);
            Assert.DoesNotContain("SFXManipulativePickup", log.Substring(drag, log.IndexOf("[host] > wait 5", drag, StringComparison.Ordinal) - drag));
            AssertWrongThenRightThenEnd(server, log, "7001", "audio WordBuilder_WAF1_Global", "audio WordBuilder_CAF_Global");
        }

        [Fact]
        public void SentenceBuilderJudgesTheDogSatWrongAndTheCatSatRight()
        {
            BackendServer server = Run("sentence-builder", out string log);

            AssertWrongThenRightThenEnd(server, log, "7002", "audio SentenceBuilder_WAF1_Global", "audio SentenceBuilder_CAF_Global");
        }

        [Fact]
        public void SortingJudgesFeetUnderOaWrongAndUnderEeRight()
        {
            BackendServer server = Run("sorting", out string log);

            AssertWrongThenRightThenEnd(server, log, "7003", "audio Sorting_LetterPattern_WAF1_Continue", "audio Sorting_CAF_Global");
        }

        private static void AssertWrongThenRightThenEnd(BackendServer server, string log, string activityId, string wrongFeedback, string rightFeedback)
        {
            JObject[] scores;
            lock (server.Calls)
            {
                scores = server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring").ToArray();
            }
            // (attempt, score): the first attempt (0) wrong, the retry right.
            Assert.Equal(new[] { "0/0", "1/1" }, scores.Select(e => $"{e["data"]["scoring_info"]["attempt_index"]}/{e["data"]["scoring_info"]["score"]}"));
            int wrong = log.IndexOf(wrongFeedback, StringComparison.Ordinal);
            int right = log.IndexOf(rightFeedback, StringComparison.Ordinal);
            Assert.True(wrong > 0 && right > wrong);

            JObject end = AssertEndedOnceThenWrapUpAndHub(server, log, activityId);
            Assert.Equal(2, end["scoring_summary"].Count(e => (string)e["type"] == "activity.scoring"));
        }
    }
}
