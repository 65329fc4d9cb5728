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
    public class BookJobTests : IDisposable
    {
        private readonly TextWriter _console = Console.Out;

        public BookJobTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            EngineLoop.Reset();
        }

        [Fact]
        public void TheBookIsReadPageByPageAndItsEndGoesToTheServerThenTheWrapUpAndTheHub()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            string[] lines = File.ReadAllLines(Path.Combine(EngineLoop.AssetsRoot, "..", "host", "inputs", "book.txt"));
            int exit = Host.Program.Run("shell", lines, false, false, out BackendServer server);
            for (int frame = 0; frame < 30; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(2);
            }
            Console.SetOut(_console);
            string log = output.ToString();

            Assert.Equal(0, exit);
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
