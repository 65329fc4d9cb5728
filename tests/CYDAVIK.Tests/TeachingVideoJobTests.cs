using System;
using System.IO;
using System.Linq;
using System.Threading;
using Server;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The GameSdk game TeachingVideo (CID 49698) run from the start by the host with host/inputs/teaching-video.txt: signed
    /// in, started from the debug panel, its video plays to its end, the activity ends complete on the server once and the
    /// wrap-up screen shows before the hub comes back.
    /// </summary>
    [Collection("EngineLoop")]
    public class TeachingVideoJobTests : HostJobTests
    {
        [Fact]
        public void TheTeachingVideoPlaysToItsEndAndTheActivityEndsCompleteThenTheWrapUpShows()
        {
            BackendServer server = Run("teaching-video", out string log);
            Assert.Contains("GET /cdn/legacy/Game/49698/Video.mp4 -> 200", log);
            Assert.Single(server.LoggedEvents, e => (string)e["type"] == "video.complete");
            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.complete");
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "49698");
            AssertWrapUpAfterTheEndThenTheHub(log);
        }
    }
}
