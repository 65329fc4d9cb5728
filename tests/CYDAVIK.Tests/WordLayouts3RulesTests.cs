using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The WordFamily round's retry rule, played through the app from the hub (host/inputs/word-family-three-wrong.txt).
    /// </summary>
    [Collection("EngineLoop")]
    public class WordLayouts3RulesTests : HostJobTests
    {
        /// <summary>
        /// Each wrong word picks the feedback of its retry count; the third shows the right onsets of the words still to
        /// build ("c" for cat, "h" for hat) and ends the round without a right answer from the child.
        /// </summary>
        [Fact]
        public void ThreeWrongWordFamilyAnswersPlayTheFeedbacksInTurnThenTheRoundBuildsTheRestItself()
        {
            BackendServer server = Run("word-family-three-wrong", out string log);

            JObject[] scores;
            lock (server.Calls)
            {
                scores = server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring").ToArray();
            }
            Assert.Equal(new[] { 0, 0, 0 }, scores.Select(e => (int)e["data"]["scoring_info"]["score"]));
            int one = log.IndexOf("audio WordFamiliesBuilder_WAF1_Global", StringComparison.Ordinal);
            int two = log.IndexOf("audio WordFamiliesBuilder_WAF2_Global", StringComparison.Ordinal);
            int three = log.IndexOf("audio WordFamiliesBuilder_WAF3_Global", StringComparison.Ordinal);
            int cat = log.IndexOf("audio WordLayouts3_vo_cat" + Environment.NewLine, three, StringComparison.Ordinal);
            int hat = log.IndexOf("audio WordLayouts3_vo_hat" + Environment.NewLine, three, StringComparison.Ordinal);
            Assert.True(one > 0 && two > one && three > two && cat > three && hat > cat);
            Assert.True(log.IndexOf("POST /Activity/End/ -> 200", StringComparison.Ordinal) > hat);
        }
    }
}
