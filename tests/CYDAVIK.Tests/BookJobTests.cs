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

        /// <summary>
        /// host/inputs/book-swipe.txt: drags across the page turn book-001's horizontal carousel forward, back and, on its
        /// last page, to the book's end; on book-012's vertical carousel an upward drag before the page timer ends replays
        /// the timer's reminder and keeps the page, the next one turns it.
        /// </summary>
        [Fact]
        public void SwipesTurnThePagesBothWaysEndTheBookAndWaitForThePageTimer()
        {
            BackendServer server = Run("book-swipe", out string log);
            string[] pages;
            lock (server.LoggedEvents)
            {
                pages = server.LoggedEvents.Where(e => (string)e["type"] == "activity.page.start")
                    .Select(e => (string)e["data"]["activity_id"] + "/" + (int)e["data"]["page_number"]).ToArray();
            }
            Assert.Equal(new[] { "book-001/0", "book-001/1", "book-001/0", "book-001/1", "book-001/2", "book-012/0", "book-012/1" }, pages);
            AssertInOrder(log, "> drag Page2(Clone) PreviousButton", "POST /Activity/End/ -> 200", "scene MasteryWrapUp loaded",
                "scene MasteryHub loaded", "> drag Page0(Clone) PreviousButton", "[host] audio book-012_timer_reset", "> drag Page0(Clone) PreviousButton");
        }
    }
}
