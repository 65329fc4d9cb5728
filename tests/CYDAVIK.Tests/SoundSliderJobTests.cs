using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// SoundSlider (GameSdk, CID 43243) started from the sound-slider account's first hub box and played by
    /// host/inputs/sound-slider.txt: in round 1 the sound m is slid into the lane of t (judged wrong, "uh oh", the sound comes
    /// back and takes another slide), then into the lane of m; round 2 goes straight into m. Only a first-try match scores, so
    /// the game ends complete with score 1; the activity ends on the server once, then the wrap-up and the hub.
    /// </summary>
    [Collection("EngineLoop")]
    public class SoundSliderJobTests : HostJobTests
    {
        [Fact]
        public void ASoundSlidIntoTheWrongLaneIsRetriedAndOnlyFirstTryRoundsScoreThenTheGameEndsBackToTheHub()
        {
            BackendServer server = Run("sound-slider", out string log);

            int wrong = log.IndexOf("\"is_correct\":false,\"submit_type\":\"ADAPTIVE\",\"answer_value\":\"t\",\"target_value\":\"m\"", StringComparison.Ordinal);
            Assert.True(wrong > 0);
            int feedback = log.IndexOf("\"feedback_name\":\"WAF_UhOh\"", wrong, StringComparison.Ordinal);
            Assert.True(feedback > wrong);
            Assert.True(log.IndexOf("\"is_correct\":true,\"submit_type\":\"ADAPTIVE\",\"answer_value\":\"m\"", feedback, StringComparison.Ordinal) > feedback);
            Assert.Matches("\"score\":0,\"unit_name\":\"soundslider_round\",\"unit_seq\":0,.*\"scaffolding\":true,\"attempts\":2", log);
            Assert.Matches("\"score\":1,\"unit_name\":\"soundslider_round\",\"unit_seq\":1,.*\"scaffolding\":false,\"attempts\":1", log);
            Assert.Matches("\"status\":\"COMPLETE\",\"duration\":\\d+,\"score\":1,\"unit_name\":\"SoundSlider\"", log);

            JObject end = Assert.Single(server.ActivityEnds);
            Assert.Equal("43243", (string)end["activity_id"]);
            Assert.Equal(3, end["scoring_summary"].Count(e => (string)e["type"] == "activity.scoring"));
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// Phoneme teaching (CID 43244, host/inputs/sound-slider-teaching.txt, should_teach_phonemes) from the second hub box:
        /// the rounds' letter's teaching token waits for its tap and teaches it; then the rounds are played and the activity
        /// ends.
        /// </summary>
        [Fact]
        public void TheTeachingTokenWaitsForItsTapAndTeachesItsLetterBeforeTheRoundsThenTheGameEnds()
        {
            BackendServer server = Run("sound-slider-teaching", out string log);

            AssertInOrder(log, "\"object_name\":\"letter_tile_m\"", "\"unit_name_seq\":\"soundslider_round_0\"",
                "\"is_correct\":false,\"submit_type\":\"ADAPTIVE\",\"answer_value\":\"t\",\"target_value\":\"m\"", "\"feedback_name\":\"WAF_UhOh\"",
                "\"is_correct\":true,\"submit_type\":\"ADAPTIVE\",\"answer_value\":\"m\",\"target_value\":\"m\"");
            AssertEndedOnceThenWrapUpAndHub(server, log, "43244");
        }

        /// <summary>
        /// The forced mechanical tutorial (CID 43245, host/inputs/sound-slider-tutorial.txt) from the third hub box: the first
        /// round waits for the sound to be touched, then its slide into the shown lane is the tutorial's (MECHANICAL) match; the
        /// next round judges a wrong lane then the right one, and the game ends.
        /// </summary>
        [Fact]
        public void TheForcedMechanicalTutorialGuidesTheFirstRoundThenTheRoundsArePlayed()
        {
            BackendServer server = Run("sound-slider-tutorial", out string log);

            AssertInOrder(log, "\"unit_name_seq\":\"soundslider_round_0\"", "\"name\":\"drag_begin\"",
                "\"is_correct\":true,\"submit_type\":\"MECHANICAL\",\"answer_value\":\"m\"", "\"unit_name_seq\":\"soundslider_round_1\"",
                "\"is_correct\":false,\"submit_type\":\"ADAPTIVE\",\"answer_value\":\"t\",\"target_value\":\"m\"", "\"feedback_name\":\"WAF_UhOh\"",
                "\"is_correct\":true,\"submit_type\":\"ADAPTIVE\",\"answer_value\":\"m\"");
            AssertEndedOnceThenWrapUpAndHub(server, log, "43245");
        }

        /// <summary>
        /// Two-letter targets (CID 43246, host/inputs/sound-slider-two-letters.txt) from the sound-slider-2 account's hub box: the
        /// sound sh slid into the lane of ch is wrong (its feedback), then into sh right; the game ends.
        /// </summary>
        [Fact]
        public void TwoLetterTargetsAreJudgedByTheirWholeLetterPairThenTheGameEnds()
        {
            BackendServer server = Run("sound-slider-two-letters", out string log);

            AssertInOrder(log, "\"unit_name_seq\":\"soundslider_round_0\"",
                "\"is_correct\":false,\"submit_type\":\"ADAPTIVE\",\"answer_value\":\"ch\",\"target_value\":\"sh\"", "\"feedback_name\":\"WAF_UhOh\"",
                "\"is_correct\":true,\"submit_type\":\"ADAPTIVE\",\"answer_value\":\"sh\",\"target_value\":\"sh\"", "\"unit_name_seq\":\"soundslider_round_1\"");
            AssertEndedOnceThenWrapUpAndHub(server, log, "43246");
        }
    }
}
