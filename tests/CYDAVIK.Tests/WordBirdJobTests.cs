using System;
using System.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// Word Bird (038, CID 45094) played from the hub's first box by the host's script (host/inputs/word-bird.txt): the
    /// tiles dragged into the bird house spell "dat" for "cat" and are judged wrong (the tiles go back, the first-level
    /// feedback plays), then "cat" and "dog" are judged right; the level ends the activity on the server once, then the
    /// wrap-up screen and the hub show.
    /// </summary>
    [Collection("EngineLoop")]
    public class WordBirdJobTests : HostJobTests
    {
        [Fact]
        public void AWrongWordIsSentBackTheRightWordsAreEarnedAndTheLevelEndsTheActivity()
        {
            BackendServer server = Run("word-bird", out string log);

            int wrong = log.IndexOf("{\"is_correct\":false,\"submit_type\":\"Normal\",\"answer_value\":[\"d\",\"a\",\"t\"],\"target_value\":\"cat\"", StringComparison.Ordinal);
            int feedback = log.IndexOf("\"feedback_name\":\"WAF_thatDoesntSoundRight\",\"feedback_level\":1", StringComparison.Ordinal);
            int right = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"Normal\",\"answer_value\":[\"c\",\"a\",\"t\"],\"target_value\":\"cat\"", StringComparison.Ordinal);
            int second = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"Normal\",\"answer_value\":[\"d\",\"o\",\"g\"],\"target_value\":\"dog\"", StringComparison.Ordinal);
            Assert.True(wrong > 0 && feedback > wrong && right > feedback && second > right);
            // The round's data sent with the end: both attempts of "cat", the one of "dog".
            Assert.Contains("\"correct_word\":\"cat\",\"action\":3,\"letters\":[\"c\",\"a\",\"t\"],\"letter\":null,\"distractors\":[\"d\"],\"attempts\":[{\"attempted_word\":\"dat\"},{\"attempted_word\":\"cat\"}]", log);
            lock (server.Calls)
            {
                Assert.Equal(3, server.LoggedEvents.Count(e => (string)e["type"] == "activity.scoring" && (string)e["data"]["activity_id"] == "45094"));
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
                Assert.Single(server.ActivityEnds, end => (string)end["activity_id"] == "45094"
                    && end["scoring_summary"].Any(e => (string)e["type"] == "activity.complete"));
            }
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// Word Bird Two (038, CID 53609) from the hub's second box (host/inputs/word-bird-two.txt): "sum" filled into the
        /// tray for "sun", blended with the slider and submitted is judged wrong (its feedback plays), then "sun" is right
        /// at the retry (no score) and "map" at the first try (score 1); the game ends the activity on the server once,
        /// then the wrap-up screen and the hub show.
        /// </summary>
        [Fact]
        public void WordBirdTwoJudgesTheTrayWordAndEndsTheActivityAfterItsRounds()
        {
            BackendServer server = Run("word-bird-two", out string log);

            int wrong = log.IndexOf("{\"is_correct\":false,\"submit_type\":\"correct\",\"answer_value\":[\"s\",\"u\",\"m\"],\"target_value\":\"sun\"", StringComparison.Ordinal);
            int feedback = log.IndexOf("\"feedback_name\":\"WAF_ThatDoesntSoundRight\",\"feedback_level\":1", StringComparison.Ordinal);
            int right = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"incorrect\",\"answer_value\":[\"s\",\"u\",\"n\"],\"target_value\":\"sun\"", StringComparison.Ordinal);
            int retried = log.IndexOf("\"score\":0,\"unit_name\":\"unknown_round\",\"unit_seq\":0,", StringComparison.Ordinal);
            int second = log.IndexOf("{\"is_correct\":true,\"submit_type\":\"correct\",\"answer_value\":[\"m\",\"a\",\"p\"],\"target_value\":\"map\"", StringComparison.Ordinal);
            int scored = log.IndexOf("\"score\":1,\"unit_name\":\"unknown_round\",\"unit_seq\":1,", StringComparison.Ordinal);
            Assert.True(wrong > 0 && feedback > wrong && right > feedback && retried > right && second > retried && scored > second);
            lock (server.Calls)
            {
                Assert.Equal(3, server.LoggedEvents.Count(e => (string)e["type"] == "activity.scoring" && (string)e["data"]["activity_id"] == "53609"));
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
                Assert.Single(server.ActivityEnds, end => (string)end["activity_id"] == "53609"
                    && end["scoring_summary"].Any(e => (string)e["type"] == "activity.complete"));
            }
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// Word Bird Two's other round kinds (CID 53610, the hub's third box, host/inputs/word-bird-two-rounds.txt): the
        /// isolate tutorial's guided "p" makes "map" at the first try; the build-a-word tutorial only reports the locked
        /// "t" and goes on letter by letter to "map"; the isolate round's "a" for the middle of "sun" and the boss round's
        /// word "sum" are judged wrong with their feedback, then "sun" is right at the retry; the bonus card's button
        /// scores; three points, the activity ends once, the wrap-up, the hub.
        /// </summary>
        [Fact]
        public void WordBirdTwosIsolateTutorialIsolateBossAndBonusRoundsPlayToTheEnd()
        {
            BackendServer server = Run("word-bird-two-rounds", out string log);

            const string feedback = "\"feedback_name\":\"WAF_ThatDoesntSoundRight\",\"feedback_level\":1";
            AssertInOrder(log,
                "{\"is_correct\":true,\"submit_type\":\"correct\",\"answer_value\":[\"m\",\"a\",\"p\"],\"target_value\":\"map\"",
                "\"score\":1,\"unit_name\":\"unknown_round\",\"unit_seq\":0,",
                "\"object_value\":\"t\",\"destination_object_name\":\"answer_box\"",
                "{\"is_correct\":true,\"submit_type\":\"correct\",\"answer_value\":[\"m\",\"a\",\"p\"],\"target_value\":\"map\"",
                "{\"is_correct\":false,\"submit_type\":\"correct\",\"answer_value\":[\"s\",\"a\",\"n\"],\"target_value\":\"sun\"", feedback,
                "{\"is_correct\":true,\"submit_type\":\"incorrect\",\"answer_value\":[\"s\",\"u\",\"n\"],\"target_value\":\"sun\"",
                "{\"is_correct\":false,\"submit_type\":\"correct\",\"answer_value\":[\"sum\"],\"target_value\":\"sun\"", feedback,
                "{\"is_correct\":true,\"submit_type\":\"incorrect\",\"answer_value\":[\"sun\"],\"target_value\":\"sun\"",
                "{\"is_correct\":true,\"submit_type\":\"AutoClick\",\"answer_value\":[\"bonus\"]",
                "\"score\":3,\"unit_name\":\"WordBirdTwo\"");
            // Every sound these rounds play is in WordBirdTwoAudio's bank.
            Assert.DoesNotContain("Failed to get SoundBank", log);
            lock (server.Calls)
            {
                Assert.Single(server.ActivityEnds, end => (string)end["activity_id"] == "53610");
            }
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// Word Bird's practice level (CID 45095, the PracticeGameplayController, host/inputs/word-bird-practice.txt: the
        /// isolate round's "o" for the middle of "cat") and boss level (CID 45096, the BossGameplayController,
        /// host/inputs/word-bird-boss.txt: the read round's word "cat" for "dog" in the middle box): the wrong answer is
        /// judged wrong with its feedback, the right one right; the level ends once, the wrap-up, the hub.
        /// </summary>
        [Theory]
        [InlineData("word-bird-practice", "45095", "[\"c\",\"o\",\"t\"],\"target_value\":\"cat\"", "[\"c\",\"a\",\"t\"],\"target_value\":\"cat\"")]
        [InlineData("word-bird-boss", "45096", "\"cat\",\"target_value\":\"dog\"", "\"dog\",\"target_value\":\"dog\"")]
        public void PracticeIsolateAndBossReadRoundsJudgeTheAnswerAndEnd(string script, string cid, string wrong, string right)
        {
            BackendServer server = Run(script, out string log);

            AssertInOrder(log, "{\"is_correct\":false,\"submit_type\":\"Normal\",\"answer_value\":" + wrong,
                "\"feedback_name\":\"WAF_thatDoesntSoundRight\",\"feedback_level\":1",
                "{\"is_correct\":true,\"submit_type\":\"Normal\",\"answer_value\":" + right);
            lock (server.Calls)
            {
                Assert.Single(server.ActivityEnds, end => (string)end["activity_id"] == cid);
            }
            AssertWrapUpAfterTheEndThenTheHub(log);
        }
    }
}
