using System;
using System.Linq;
using System.Text.RegularExpressions;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// ReadingWithNano (CID 45114) opened from its hub box by the host with host/inputs/reading-with-nano.txt: a two-page
    /// story read by the ear and picture buttons and along the slider, the end page, Yes in the replay dialogue, the story
    /// again, then goodbye; the game ends completed (PASS, nothing judged), the activity ends on the server once, the
    /// wrap-up shows, then the hub.
    /// </summary>
    [Collection("EngineLoop")]
    public class ReadingWithNanoJobTests : HostJobTests
    {
        [Fact]
        public void ThePagesAreReadAlongTheReplayIsTakenOnceAndTheStoryEndsCompleted()
        {
            BackendServer server = Run("reading-with-nano", out string log);

            // Every tap came when the game took it: ear, arrow, picture, arrow to the end page and on, Yes, then the replay.
            string[] taps = Regex.Matches(log, "\"name\":\"touch_tap\",\"position\":\\[[^\\]]*\\],\"object_name\":\"(\\w+)\",\"time\":\\d+,\"trigger_type\":\"PlayerAction_Interact\",\"is_interactable\":(\\w+)")
                .Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value).ToArray();
            Assert.Equal(new[] { "listen_button:true", "done_button:true", "screen:true", "done_button:true", "done_button:true", "ReplayYesButton:true",
                "done_button:true", "listen_button:true", "done_button:true", "done_button:true" }, taps);
            // Each slider drag reads its page along with Nano, word by word.
            string[] spoken = Regex.Matches(log, "\"word\":\"(\\w+)\",\"word_idx\":\\d+,[^}]*\"trigger_type\":\"Speak_Word\"").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal("I can see We go up We go up", string.Join(" ", spoken));
            string[] pages = Regex.Matches(log, "\"trigger_type\":\"UnitStart_Round\",\"sentence\":\"([^\"]+)\"").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "I can see.", "We go up.", "We go up." }, pages);
            Assert.Equal(3, server.LoggedEvents.Count(e => (string)e["type"] == "activity.round.complete"));
            Assert.Contains("End Activity Request: {\"score\":\"PASS\",\"activity_id\":\"45114\"", log);
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "45114" && (string)end["profile_id"] == "profile-reading-with-nano");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// host/inputs/reading-with-nano-quit.txt: the back key mid-story and Yes in the game's own back menu end the game
        /// as canceled; the activity still ends on the server, and the app goes back to the hub without a wrap-up.
        /// </summary>
        [Fact]
        public void TheBackMenuYesEndsTheStoryCanceled()
        {
            BackendServer server = Run("reading-with-nano-quit", out string log);

            Assert.Contains("End Activity Request: {\"score\":\"CANCEL\",\"activity_id\":\"45114\"", log);
            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.cancel");
            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "45114");
            Assert.DoesNotContain("scene MasteryWrapUp loaded", log);
            Assert.True(log.LastIndexOf("scene MasteryHub loaded", StringComparison.Ordinal) > log.IndexOf("POST /Activity/End/ -> 200", StringComparison.Ordinal));
        }
    }
}
