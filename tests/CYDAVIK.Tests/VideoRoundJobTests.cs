using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// A template activity whose video rounds (056 ReadingVideoPlayer) come before a multiple-choice round, started from the
    /// video-round account's first hub box and played by host/inputs/video-round.txt: the intro video plays to its end, the
    /// story video is paused and skipped; both move on without scoring (a video round is not playable); the question is
    /// answered wrong, then right; the activity ends on the server once, the wrap-up shows 2 stars (1 of 2 right), then the hub. The second box's
    /// video waits for a tap to play (host/inputs/video-round-wait.txt).
    /// </summary>
    [Collection("EngineLoop")]
    public class VideoRoundJobTests : HostJobTests
    {
        private readonly HashSet<string> _starTimelines = new HashSet<string>();

        private void WatchStars()
        {
            foreach (PlayableDirector director in UnityEngine.Object.FindObjectsOfType<PlayableDirector>())
            {
                if (director.state == PlayState.Playing && director.name.StartsWith("Stars"))
                {
                    _starTimelines.Add(director.name);
                }
            }
        }

        [Fact]
        public void AVideoPlaysToItsEndASkippedOneMovesOnAndTheQuestionAfterThemEndsTheActivity()
        {
            EngineLoop.Update += WatchStars;
            BackendServer server = Run("video-round", out string log);

            JObject[] videoEvents = server.LoggedEvents.Where(e => ((string)e["type"]).StartsWith("video.")).ToArray();
            Assert.Equal(new[] { "video.start", "video.complete", "video.start", "video.cancel" }, videoEvents.Select(e => (string)e["type"]));
            Assert.Equal("video-round-intro", (string)videoEvents[0]["data"]["video_name"]);
            Assert.Equal("video-round-story", (string)videoEvents[2]["data"]["video_name"]);
            Assert.Equal("player_skip", (string)videoEvents[3]["data"]["cancel_reason"]);
            // Only the question is a playable round: it alone starts a round in analytics and scores.
            Assert.Equal(new[] { "round_name_MultipleChoiceRoundController" },
                server.LoggedEvents.Where(e => (string)e["type"] == "activity.round.start").Select(e => (string)e["data"]["round_name"]));

            JObject end = Assert.Single(server.ActivityEnds);
            Assert.Equal("1056", (string)end["activity_id"]);
            int[] scores = end["scoring_summary"].Where(e => (string)e["type"] == "activity.scoring").Select(e => (int)e["data"]["scoring_info"]["score"]).ToArray();
            Assert.Equal(new[] { 0, 1 }, scores);
            Assert.Equal(new[] { "Stars2" }, _starTimelines);
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        [Fact]
        public void AVideoThatWaitsPlaysOnlyWhenItsOverlayIsTappedThenTheQuestionEndsTheActivity()
        {
            BackendServer server = Run("video-round-wait", out string log);

            // The round moves on only after the tap that plays it; a video the child starts sends no video events.
            AssertInOrder(log, "> wait 2", "> tap PauseOverlay", "\"type\":\"activity.round.start\"");
            Assert.DoesNotContain(server.LoggedEvents, e => ((string)e["type"]).StartsWith("video."));
            JObject end = Assert.Single(server.ActivityEnds);
            Assert.Equal("1561", (string)end["activity_id"]);
            AssertWrapUpAfterTheEndThenTheHub(log);
        }
    }
}
