using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// SlimeTime (GameSdk, CID 48938, level one) played from its hub box by host/inputs/slime-time.txt: toe, which rhymes
    /// with go, slimed is scored wrong and the whisper feedback follows; once the helping hand leads it to the flipper the
    /// round ends; hi slimed is scored right; the level ends on the server once, then the wrap-up and the hub show. Leaving
    /// mid-round by the back key's exit popup cancels the activity. Level two (48939) from the second box sorts two
    /// words to the flippers and the odd one to the slime seat.
    /// </summary>
    [Collection("EngineLoop")]
    public class SlimeTimeJobTests : HostJobTests
    {
        [Fact]
        public void TheRhymeSlimedIsWrongTheOddWordSlimedIsRightAndTheLevelEndsOnTheServer()
        {
            BackendServer server = Run("slime-time", out string log);

            lock (server.Calls)
            {
                Assert.Contains(server.Calls, c => c.StartsWith("POST /Activity/Start/ -> 200"));
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            // The board's judgement of each check-mark tap: toe on the slime seat, toe led to the flipper, hi on the slime seat.
            string[] judged = log.Split('\n').Where(l => l.Contains("\"is_correct\":")).ToArray();
            Assert.Equal(3, judged.Length);
            Assert.Contains("\"is_correct\":false,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"go\"],\"slime\":\"toe\"}", judged[0]);
            Assert.Contains("\"is_correct\":true,\"submit_type\":\"FirstResponseIncorrect\"", judged[1]);
            Assert.Contains("\"is_correct\":true,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"go\",\"toe\"],\"slime\":\"hi\"}", judged[2]);
            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.feedback");
            // Round 1 earned no point (it needed the feedback), round 2 one.
            int[] roundScores = log.Split('\n').Where(l => l.Contains("\"trigger_type\":\"UnitEnd_Round\""))
                .Select(l => (int)JObject.Parse(l.Substring(l.IndexOf('{')))["score"]).ToArray();
            Assert.Equal(new[] { 0, 1 }, roundScores);

            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "48938" && (string)end["profile_id"] == "profile-slime-time");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        [Fact]
        public void LevelTwoSortsAWrongPairThenTheRhymeAndTheSameStartToTheFlippersAndEndsOnTheServer()
        {
            BackendServer server = Run("slime-time-level-two", out string log);

            string[] judged = log.Split('\n').Where(l => l.Contains("\"is_correct\":")).ToArray();
            Assert.Equal(3, judged.Length);
            Assert.Contains("\"is_correct\":false,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"toe\",\"hi\"],\"slime\":\"go\"}", judged[0]);
            Assert.Contains("\"is_correct\":true,\"submit_type\":\"FirstResponseIncorrect\"", judged[1]);
            Assert.Contains("\"is_correct\":true,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"sun\",\"sit\"],\"slime\":\"go\"}", judged[2]);
            Assert.Contains("WAF_theseendwithdifferentsounds", log);
            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "48939");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        [Fact]
        public void TheBackKeysExitPopupMidRoundCancelsTheActivityBackToTheHub()
        {
            BackendServer server = Run("slime-time-quit", out string log);

            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.cancel");
            Assert.DoesNotContain(server.LoggedEvents, e => (string)e["type"] == "activity.complete");
            Assert.DoesNotContain("scene MasteryWrapUp loaded", log);
            Assert.True(log.IndexOf("scene MasteryHub loaded", log.IndexOf("> tap Yes_Button", StringComparison.Ordinal), StringComparison.Ordinal) > 0);
        }
    }
}
