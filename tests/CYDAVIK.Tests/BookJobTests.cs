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
    /// The book player (057) from the app: host/inputs/book.txt signs in, starts the book by its CID from the debug panel,
    /// turns its three pages and finishes it; the activity ends on the server, the wrap-up shows, then the hub again.
    /// </summary>
    [Collection("EngineLoop")]
    public class BookJobTests : HostJobTests
    {
        [Fact]
        public void TheBookIsReadPageByPageAndItsEndGoesToTheServerThenTheWrapUpAndTheHub()
        {
            BackendServer server = Run("book", out string log);
            Assert.Equal(3, Regex.Matches(log, "\"type\":\"activity.page.start\"").Count);
            lock (server.Calls)
            {
                int end = server.Calls.IndexOf("POST /Activity/End/ -> 200 sentry-trace");
                Assert.True(end >= 0);
                Assert.Contains(server.Calls.Skip(end), c => c.StartsWith("POST /Hub/Get/ -> 200"));
            }
            Assert.True(log.IndexOf("scene MasteryWrapUp loaded") < log.LastIndexOf("scene MasteryHub loaded"));
        }
    }
}
