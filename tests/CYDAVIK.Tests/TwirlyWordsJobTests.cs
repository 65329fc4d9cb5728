using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// TwirlyWords (CID 49760) opened from its hub box by the host with host/inputs/twirly-words.txt: six build-a-word
    /// turns, the third first answered with a wrong tile (scored 0, the first wrong-answer hint) and then the right one;
    /// the game ends complete with its score, the activity ends on the server once, the wrap-up shows, then the hub.
    /// </summary>
    [Collection("EngineLoop")]
    public class TwirlyWordsJobTests : HostJobTests
    {
        [Fact]
        public void AWrongTileIsJudgedWrongTheRightOnesScoreAndTheSixthWordEndsTheActivity()
        {
            BackendServer server = Run("twirly-words", out string log);

            string[] scoring = server.LoggedEvents.Where(e => (string)e["type"] == "activity.scoring" || (string)e["type"] == "activity.hint")
                .Select(e => e["data"]["scoring_info"] is JToken info ? $"{info["content_value"]}:{info["score"]}" : (string)e["data"]["hint_type"]).ToArray();
            Assert.Equal(new[] { "me:1", "see:1", "up:0", "WAF_1", "up:1", "can:1", "big:1", "go:1" }, scoring);
            // Each of the seven drags is picked up once (the pick-up is not counted again after the wrong tile went home).
            Assert.Equal(7, log.Split("\"name\":\"drag_begin\"").Length - 1);
            // The game's own end: complete, one point for each of the six words.
            Assert.Matches("\"status\":\"COMPLETE\",\"duration\":\\d+,\"score\":6,\"unit_name\":\"TwirlyWords\"", log);
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "49760" && (string)end["profile_id"] == "profile-twirly-words");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// host/inputs/twirly-words-wrong-twice.txt: after a second wrong tile the hint guides the drag of the right one,
        /// whose pick-up is logged once, though unguided play had already made it draggable.
        /// </summary>
        [Fact]
        public void TheRightTileGuidedAfterTheSecondWrongOneIsPickedUpOnce()
        {
            Run("twirly-words-wrong-twice", out string log);

            Assert.Contains("\"feedback_name\":\"WAF_2\"", log);
            Assert.Single(log.Split('\n'), l => l.Contains("\"name\":\"drag_begin\"") && l.Contains("\"object_value\":\"up\""));
        }

        /// <summary>
        /// The identify-a-word round (CID 49761, host/inputs/twirly-words-identify.txt): a tap while "no" rides past is judged
        /// wrong with the first feedback and kept as the round's slip, four taps on "go" are right; the celebration, extended
        /// play and the photos lead to the end, once, then the wrap-up and the hub.
        /// </summary>
        [Fact]
        public void IdentifyAWordRoundJudgesTheTapsByTheMascotInFrontAndEnds()
        {
            BackendServer server = Run("twirly-words-identify", out string log);

            const string right = "{\"is_correct\":true,\"submit_type\":\"Gameplay\",\"time\"";
            AssertInOrder(log, "{\"is_correct\":false,\"submit_type\":\"Gameplay\",\"time\"", "\"feedback_name\":\"WAF_1\",\"feedback_level\":1",
                right, right, right, right, "\"unit_name\":\"identify_bonus\"", "\"status\":\"COMPLETE\"", "\"selected_word\": \"no\"");
            lock (server.Calls)
            {
                Assert.Single(server.ActivityEnds, end => (string)end["activity_id"] == "49761" && (string)end["profile_id"] == "profile-twirly-words-2");
            }
            AssertWrapUpAfterTheEndThenTheHub(log);
        }
    }
}
