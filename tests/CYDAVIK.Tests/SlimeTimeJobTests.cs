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
    /// words to the flippers and the odd one to the slime seat; the boss (48940) from the third sorts two pairs.
    /// Level one's tutorial, alliteration and bonus card rounds (48941) play from a second account's hub.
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
            AssertJudgedInTurn(log,
                "\"is_correct\":false,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"go\"],\"slime\":\"toe\"}",
                "\"is_correct\":true,\"submit_type\":\"FirstResponseIncorrect\"",
                "\"is_correct\":true,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"go\",\"toe\"],\"slime\":\"hi\"}");
            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.feedback");
            // Round 1 earned no point (it needed the feedback), round 2 one.
            Assert.Equal(new[] { 0, 1 }, RoundScores(log));

            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "48938" && (string)end["profile_id"] == "profile-slime-time");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        [Fact]
        public void LevelTwoSortsAWrongPairThenTheRhymeAndTheSameStartToTheFlippersAndEndsOnTheServer()
        {
            string log = PlayToTheHub("slime-time-level-two", "48939", "WAF_theseendwithdifferentsounds",
                "\"is_correct\":false,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"toe\",\"hi\"],\"slime\":\"go\"}",
                "\"is_correct\":true,\"submit_type\":\"FirstResponseIncorrect\"",
                "\"is_correct\":true,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"sun\",\"sit\"],\"slime\":\"go\"}");
            Assert.Equal(new[] { 0, 1 }, RoundScores(log));
        }

        [Fact]
        public void TheBossGetsBothPairsWrongThenRightOnTheSecondChanceThenRightAtOnceAndEndsOnTheServer()
        {
            string log = PlayToTheHub("slime-time-boss", "48940", "WAF_listentotheendingsoundswhisper",
                "\"is_correct\":false,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"go\",\"sit\"],\"chime_1\":[\"toe\",\"hit\"],\"slime\":\"sun\"}",
                "\"is_correct\":true,\"submit_type\":\"SecondChanceCorrect\"",
                "\"is_correct\":true,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"sun\",\"sit\"],\"chime_1\":[\"hi\",\"hit\"],\"slime\":\"go\"}");
            // The second chance earns no point, a first-try boss round two.
            Assert.Equal(new[] { 0, 2 }, RoundScores(log));
        }

        [Fact]
        public void LevelOnesTutorialAlliterationAndBonusCardRoundsPlayToTheEnd()
        {
            string log = PlayToTheHub("slime-time-tutorial", "48941", "WAF_listentothebeginningsoundswhisper",
                "\"is_correct\":true,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"go\"],\"slime\":\"hi\"}",
                "\"is_correct\":false,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"sun\"],\"slime\":\"sit\"}",
                "\"is_correct\":true,\"submit_type\":\"FirstResponseIncorrect\"",
                "\"is_correct\":true,\"submit_type\":\"FirstResponseCorrect\",\"answer_value\":{\"chime_0\":[\"go\",\"toe\"]");
            Assert.Contains("\"unit_name\":\"tutorial_round\"", log);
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

        /// <summary>
        /// The board's judgement of each check-mark tap, in turn.
        /// </summary>
        private static void AssertJudgedInTurn(string log, params string[] judgements)
        {
            string[] judged = log.Split('\n').Where(l => l.Contains("\"is_correct\":")).ToArray();
            Assert.Equal(judgements.Length, judged.Length);
            for (int i = 0; i < judged.Length; i++)
            {
                Assert.Contains(judgements[i], judged[i]);
            }
        }

        /// <summary>
        /// Plays the script: the check-mark taps are judged in turn, the wrong one gets its feedback, the activity ends on
        /// the server, then the wrap-up and the hub show.
        /// </summary>
        private string PlayToTheHub(string script, string activityId, string feedback, params string[] judgements)
        {
            BackendServer server = Run(script, out string log);
            AssertJudgedInTurn(log, judgements);
            Assert.Contains(feedback, log);
            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == activityId);
            AssertWrapUpAfterTheEndThenTheHub(log);
            return log;
        }

        private static int[] RoundScores(string log)
        {
            return log.Split('\n').Where(l => l.Contains("\"trigger_type\":\"UnitEnd_Round\""))
                .Select(l => (int)JObject.Parse(l.Substring(l.IndexOf('{')))["score"]).ToArray();
        }
    }
}
