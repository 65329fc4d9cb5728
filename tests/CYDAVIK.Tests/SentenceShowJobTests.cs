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
    }
}
