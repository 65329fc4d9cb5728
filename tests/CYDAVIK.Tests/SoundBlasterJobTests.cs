using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// SoundBlaster (035, GameSdk CID 43207) opened from its hub box by the host's script (host/inputs/sound-blaster.txt): in
    /// its substitution round (sat -> mat) "sam" in the box is judged wrong and its feedback plays, then "mat" is judged right,
    /// the game ends on the server with both attempts scored, and the wrap-up shows before the hub comes back.
    /// </summary>
    [Collection("EngineLoop")]
    public class SoundBlasterJobTests : HostJobTests
    {
        [Fact]
        public void AWrongWordIsJudgedWrongThenTheRightOneEndsTheGameOnTheServer()
        {
            BackendServer server = Run("sound-blaster", out string log);

            int wrong = log.IndexOf("{\"is_correct\":false,\"submit_type\":\"wa\",\"answer_value\":[\"/s/\",\"/a/\",\"/m/\"]", StringComparison.Ordinal);
            int feedback = log.IndexOf("\"feedback_name\":\"WAF_sb_those_sounds_dont_make_the_word\"", StringComparison.Ordinal);
            int right = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"wa\",\"answer_value\":[\"/m/\",\"/a/\",\"/t/\"]", StringComparison.Ordinal);
            Assert.True(wrong > 0 && feedback > wrong && right > feedback);
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            // The end's scoring summary: the round's two attempts, the wrong one scored 0, the right one 1, then the completion.
            JArray summary = (JArray)server.ActivityEnds.Single(end => (string)end["activity_id"] == "43207")["scoring_summary"];
            Assert.Equal(new[] { 0, 1 }, summary.Where(e => (string)e["type"] == "activity.scoring").Select(e => (int)e["data"]["scoring_info"]["score"]));
            Assert.Equal("activity.complete", (string)summary.Last["type"]);
            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.feedback");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// The deletion game (CID 43214, host/inputs/sound-blaster-deletion.txt) from the second hub box: "at" right at once
        /// earns the first word card on the hidden sound sheet and its practice plays, the next round starts; there "pi" is
        /// judged wrong with its feedback, then "in" right, and the game ends on the server with the three attempts scored.
        /// </summary>
        [Fact]
        public void TheDeletionGameEarnsACardThenJudgesAWrongAndARightWordToItsEnd()
        {
            BackendServer server = Run("sound-blaster-deletion", out string log);

            int first = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"FirstTry\",\"answer_value\":[\"a\",\"t\"]", StringComparison.Ordinal);
            int earned = log.IndexOf("\"score\":1,\"unit_name\":\"gameplay_round\",\"unit_seq\":0", StringComparison.Ordinal);
            int next = log.IndexOf("\"unit_name_seq\":\"gameplay_round_1\"", StringComparison.Ordinal);
            int wrong = log.IndexOf("{\"is_correct\":false,\"submit_type\":\"FirstTry\",\"answer_value\":[\"p\",\"i\"]", StringComparison.Ordinal);
            int feedback = log.IndexOf("\"feedback_name\":\"WAF_sb_those_sounds_dont_make_the_word\"", StringComparison.Ordinal);
            int right = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"RetainActivity\",\"answer_value\":[\"i\",\"n\"]", StringComparison.Ordinal);
            Assert.True(first > 0 && earned > first && next > earned && wrong > next && feedback > wrong && right > feedback);
            JArray summary = (JArray)server.ActivityEnds.Single(end => (string)end["activity_id"] == "43214")["scoring_summary"];
            Assert.Equal(new[] { 1, 0, 1 }, summary.Where(e => (string)e["type"] == "activity.scoring").Select(e => (int)e["data"]["scoring_info"]["score"]));
            Assert.Equal("activity.complete", (string)summary.Last["type"]);
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// The substitution tutorial (CID 43208, host/inputs/sound-blaster-tutorial.txt) from the third hub box: its
        /// tutorial_substitute round (pig -> pin) guides /g/ out and /n/ in and is judged right, then the substitute round
        /// judges "sam" wrong with its feedback and "mat" right; the game ends on the server with the three attempts scored.
        /// </summary>
        [Fact]
        public void TheSubstitutionTutorialGuidesItsWordThenAWrongAndARightWordEndTheGame()
        {
            BackendServer server = Run("sound-blaster-tutorial", out string log);

            AssertInOrder(log, "\"unit_name_seq\":\"tutorial_round_0\"", "\"actionevent_name\":\"MOVE\",\"selected_value\":\"/g/\"",
                "\"actionevent_name\":\"INSERT\",\"selected_value\":\"/n/\"", "{\"is_correct\":true,\"submit_type\":\"wa\",\"answer_value\":[\"/p/\",\"/i/\",\"/n/\"]",
                "\"unit_name_seq\":\"gameplay_round_1\"", "{\"is_correct\":false,\"submit_type\":\"wa\",\"answer_value\":[\"/s/\",\"/a/\",\"/m/\"]",
                "\"feedback_name\":\"WAF_sb_those_sounds_dont_make_the_word\"", "{\"is_correct\":true,\"submit_type\":\"wa\",\"answer_value\":[\"/m/\",\"/a/\",\"/t/\"]");
            JArray summary = (JArray)server.ActivityEnds.Single(end => (string)end["activity_id"] == "43208")["scoring_summary"];
            Assert.Equal(new[] { 1, 0, 1 }, summary.Where(e => (string)e["type"] == "activity.scoring").Select(e => (int)e["data"]["scoring_info"]["score"]));
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// The deletion tutorial (CID 43215, host/inputs/sound-blaster-deletion-tutorial.txt) from the fourth hub box: its
        /// tutorial_remove round (cat -> ca) guides /t/ out and is judged right, the bonus_card round earns the bonus card
        /// with no answer, then "pi" is judged wrong with its feedback and "in" right, and the game ends on the server.
        /// </summary>
        [Fact]
        public void TheDeletionTutorialThenABonusCardThenAWrongAndARightWordEndTheGame()
        {
            BackendServer server = Run("sound-blaster-deletion-tutorial", out string log);

            AssertInOrder(log, "\"unit_name_seq\":\"tutorial_round_0\"", "{\"is_correct\":true,\"submit_type\":\"FirstTry\",\"answer_value\":[\"c\",\"a\"]",
                "\"possible_choices\":[\"/b/\"],\"target_word\":\"bonus\"", "\"score\":1,\"unit_name\":\"gameplay_round\",\"unit_seq\":1",
                "{\"is_correct\":false,\"submit_type\":\"FirstTry\",\"answer_value\":[\"p\",\"i\"]",
                "\"feedback_name\":\"WAF_sb_those_sounds_dont_make_the_word\"", "{\"is_correct\":true,\"submit_type\":\"RetainActivity\",\"answer_value\":[\"i\",\"n\"]");
            JArray summary = (JArray)server.ActivityEnds.Single(end => (string)end["activity_id"] == "43215")["scoring_summary"];
            Assert.Equal("activity.complete", (string)summary.Last["type"]);
            AssertWrapUpAfterTheEndThenTheHub(log);
        }
    }
}
