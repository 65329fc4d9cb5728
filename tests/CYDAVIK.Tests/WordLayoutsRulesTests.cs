using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The word-layout rounds' rules of validity, retries and feedback choice, played through the app from the hub
    /// (host/inputs/word-builder-three-wrong.txt).
    /// </summary>
    [Collection("EngineLoop")]
    public class WordLayoutsRulesTests : HostJobTests
    {
        /// <summary>
        /// One placed tile is already a valid answer (the script waits for the submit button after one drag); each wrong
        /// answer picks the feedback of its retry count, and the third shows the right word and moves the round on.
        /// </summary>
        [Fact]
        public void ThreeWrongWordsPlayTheFeedbacksInTurnThenTheRightWordIsShownAndTheRoundMovesOn()
        {
            BackendServer server = Run("word-builder-three-wrong", out string log);

            JObject[] scores;
            lock (server.Calls)
            {
                scores = server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring").ToArray();
            }
            Assert.Equal(new[] { 0, 0, 0 }, scores.Select(e => (int)e["data"]["scoring_info"]["score"]));
            int one = log.IndexOf("audio WordBuilder_WAF1_Global", StringComparison.Ordinal);
            int two = log.IndexOf("audio WordBuilder_WAF2_Global", StringComparison.Ordinal);
            int problem = log.IndexOf("audio WordBuilder_WAF3_Problem", StringComparison.Ordinal);
            int three = log.IndexOf("audio WordBuilder_WAF3_Global", StringComparison.Ordinal);
            Assert.True(one > 0 && two > one && problem > two && three > problem);
            // The third feedback puts the right tiles in place and reads the merged word before moving on.
            Assert.True(log.IndexOf("audio WordLayouts_vo_cat" + Environment.NewLine, problem, StringComparison.Ordinal) is int word && word > problem && word < three);
            Assert.True(log.IndexOf("POST /Activity/End/ -> 200", StringComparison.Ordinal) > three);
        }
    }
}
