using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// SentenceShow (CID 47903) opened from the hub's first box by host/inputs/sentence-show.txt: the words dragged to the
    /// stage in a wrong order are judged wrong (score 0, the wrong-answer hint) and the retry in the right order right, the
    /// second round right at the first try; the show ends on the server once, then the wrap-up and the hub.
    /// </summary>
    [Collection("EngineLoop")]
    public class SentenceShowJobTests : HostJobTests
    {
        [Fact]
        public void AWrongOrderIsJudgedWrongTheRightOrdersPassAndTheShowEndsOnTheServer()
        {
            BackendServer server = Run("sentence-show", out string log);

            JObject[] scores;
            lock (server.Calls)
            {
                scores = server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring").ToArray();
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            // (round, attempt, score): round 1 wrong then right, round 2 right at once.
            Assert.Equal(new[] { "0/1/0", "0/2/1", "1/1/1" },
                scores.Select(e => $"{e["data"]["round_index"]}/{e["data"]["scoring_info"]["attempt_index"]}/{e["data"]["scoring_info"]["score"]}"));
            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.feedback" && (string)e["data"]["feedback_type"] == "hint");
            Assert.Contains("\"rounds\":[{\"attempts\":[{\"selected_answer\":[\"cat\",\"the\",\"ran\"]},{\"selected_answer\":[\"the\",\"cat\",\"ran\"]}]},"
                + "{\"attempts\":[{\"selected_answer\":[\"a\",\"dog\",\"can\",\"dig\"]}]}]", log);

            JObject end = Assert.Single(server.ActivityEnds);
            Assert.Equal("47903", (string)end["activity_id"]);
            Assert.Equal(3, end["scoring_summary"].Count(e => (string)e["type"] == "activity.scoring"));
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// host/inputs/sentence-show-tutorial.txt (CID 47904): the intro round is no round of its own; the tutorial round
        /// is built word by word after the helping hand, then the practice round is judged wrong once and then right.
        /// </summary>
        [Fact]
        public void TheIntroIsSkippedTheTutorialRoundIsGuidedAndThePracticeRoundJudged()
        {
            BackendServer server = Run("sentence-show-tutorial", out string log);

            Assert.Equal(new[] { "0/1/1", "1/1/0", "1/2/1" }, Scores(server, "47904"));
            AssertInOrder(log, "\"unit_name\":\"tutorial_round\",\"unit_seq\":0", "Answer correct.",
                "\"unit_name\":\"gameplay_round\",\"unit_seq\":1", "Answer wrong.", "WAF_LETS_TRY_AGAIN", "Answer correct.");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// host/inputs/sentence-show-boss.txt (CID 47905, boss_level): the intro round is skipped and the five-light meter
        /// shows; round 1 wrong then right, round 2 right; the show ends on the server once.
        /// </summary>
        [Fact]
        public void TheBossLevelSkipsItsIntroAndJudgesItsRounds()
        {
            BackendServer server = Run("sentence-show-boss", out string log);

            Assert.Equal(new[] { "0/1/0", "0/2/1", "1/1/1" }, Scores(server, "47905"));
            AssertEndedOnceThenWrapUpAndHub(server, log, "47905");
        }

        private static string[] Scores(BackendServer server, string activityId)
        {
            lock (server.Calls)
            {
                return server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring" && (string)e["data"]["activity_id"] == activityId)
                    .Select(e => $"{e["data"]["round_index"]}/{e["data"]["scoring_info"]["attempt_index"]}/{e["data"]["scoring_info"]["score"]}").ToArray();
            }
        }
    }
}
