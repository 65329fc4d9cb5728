using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Server;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The GameSdk game Song (CID 49718) run from the start by the host with host/inputs/song.txt: signed in, started from the
    /// debug panel, its intro and song videos play to their end, the activity ends on the server once and the wrap-up
    /// screen shows before the hub comes back.
    /// </summary>
    [Collection("EngineLoop")]
    public class SongJobTests : HostJobTests
    {
        [Fact]
        public void SongPlaysItsVideosAndEndsOnTheServerThenTheWrapUpShows()
        {
            BackendServer server = Run("song", out string log);
            Assert.Contains("GET /cdn/legacy/Game/49718/Song.mp4 -> 200", log);
            Assert.Equal(2, server.LoggedEvents.Count(e => (string)e["type"] == "video.complete"));
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "49718");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }

        [Fact]
        public void TheBackKeysExitPopupMidSongCancelsTheActivityBackToTheHub()
        {
            BackendServer server = Run("song-quit", out string log);
            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.cancel");
            // The back key pauses the intro a frame in; the pause is reported in milliseconds, as the end of a video is.
            Match pause = Regex.Match(log, "\"trigger_type\":\"SystemEvent_VideoPause\",\"video_time_elapsed\":(\\d+)");
            Assert.InRange(int.Parse(pause.Groups[1].Value), 1, 999);
            Assert.DoesNotContain(server.LoggedEvents, e => (string)e["type"] == "activity.complete");
            Assert.DoesNotContain("scene MasteryWrapUp loaded", log);
            Assert.True(log.IndexOf("scene MasteryHub loaded", log.IndexOf("> tap Yes_Button", StringComparison.Ordinal), StringComparison.Ordinal) > 0);
        }
    }
}
