using System;
using System.Linq;
using Server;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// TrackTracer (CID 48948) opened from its hub box by the host with host/inputs/track-tracer.txt: the first drag pulls
    /// the blurt off the stroke's track (judged invalid: feedback level 1, the drag is cancelled), then the uppercase C is
    /// traced through its gates in path order (solid and tracks passes), the crab is painted and the lowercase c traced; the
    /// game ends complete, the activity ends on the server once, the wrap-up shows, then the hub.
    /// </summary>
    [Collection("EngineLoop")]
    public class TrackTracerJobTests : HostJobTests
    {
        [Fact]
        public void ADragOffTheTrackIsJudgedInvalidAndTracingBothLettersAndPaintingTheAnimalEndsTheActivity()
        {
            BackendServer server = Run("track-tracer", out string log);

            Assert.Single(log.Split('\n'), l => l.Contains("\"feedback_name\":\"WA_NOT_APPLICABLE\",\"feedback_level\":1"));
            Assert.Contains("INVALID Path Point is Gate1", log);
            // Four strokes traced (uppercase and lowercase, each twice) through their four gates, and the animal painted.
            Assert.Equal(16, log.Split("Registered: Gate").Length - 1);
            Assert.Equal(5, log.Split("Trace was completed.").Length - 1);
            Assert.Matches("\"score\":1,\"unit_name\":\"gameplay_round\".*\"attempts\":2,\"scaffolding\":false,\"subject\":\"C\"", log);
            Assert.Matches("\"score\":1,\"unit_name\":\"free_round\".*\"subject\":\"crab\"", log);
            Assert.Matches("\"status\":\"COMPLETE\",\"duration\":\\d+,\"score\":1,\"unit_name\":\"TrackTracer\"", log);
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "48948" && (string)end["profile_id"] == "profile-track-tracer");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        /// <summary>
        /// host/inputs/track-tracer-quit.txt: once the helping hand shows how to paint the crab, the home button ends the
        /// game as an exit: the activity is canceled, no wrap-up, the hub.
        /// </summary>
        [Fact]
        public void TheHomeButtonCancelsTheActivityBackToTheHub()
        {
            BackendServer server = Run("track-tracer-quit", out string log);

            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.cancel");
            Assert.DoesNotContain(server.LoggedEvents, e => (string)e["type"] == "activity.complete");
            Assert.DoesNotContain("scene MasteryWrapUp loaded", log);
            AssertInOrder(log, "> tap HomeButton", "\"status\":\"CANCEL\"", "scene MasteryHub loaded");
        }
    }
}
