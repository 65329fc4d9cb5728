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
    /// The template wrap-up screen (065) as an activity's state: host/inputs/template-wrapup.txt starts it by its CID from
    /// the debug panel, taps Retry (the same state loads again), then Continue: the activity ends on the server, the
    /// wrap-up shows, then the hub again.
    /// </summary>
    [Collection("EngineLoop")]
    public class TemplateWrapUpJobTests : HostJobTests
    {
        [Fact]
        public void RetryLoadsTheStateAgainAndContinueEndsTheActivityThenTheWrapUpAndTheHub()
        {
            BackendServer server = Run("template-wrapup", out string log);
            Assert.Equal(2, Regex.Matches(log, "\\[host\\] scene TemplateWrapUp loaded").Count);
            Assert.Equal(2, Regex.Matches(log, "audio wrap_up_screen_show").Count);
            lock (server.Calls)
            {
                int end = server.Calls.IndexOf("POST /Activity/End/ -> 200 sentry-trace");
                Assert.True(end >= 0);
                Assert.Contains(server.Calls.Skip(end), c => c.StartsWith("POST /Hub/Get/ -> 200"));
            }
            Assert.True(log.LastIndexOf("[host] scene TemplateWrapUp loaded") < log.IndexOf("[host] scene MasteryWrapUp loaded"));
            Assert.True(log.IndexOf("[host] scene MasteryWrapUp loaded") < log.LastIndexOf("scene MasteryHub loaded"));
        }
    }
}
