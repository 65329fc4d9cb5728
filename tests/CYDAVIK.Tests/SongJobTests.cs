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
    /// The GameSdk game Song (CID 49718) run from the start by the host with host/inputs/song.txt: signed in, started from the
    /// debug panel, its intro and song videos play to their end, the activity ends on the server once and the wrap-up
    /// screen shows before the hub comes back.
    /// </summary>
    [Collection("EngineLoop")]
    public class SongJobTests : IDisposable
    {
        private readonly TextWriter _console = Console.Out;

        public SongJobTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            EngineLoop.Reset();
        }

        [Fact]
        public void SongPlaysItsVideosAndEndsOnTheServerThenTheWrapUpShows()
        {
            string[] lines = File.ReadAllLines(Path.Combine(EngineLoop.AssetsRoot, "..", "host", "inputs", "song.txt"));
            StringWriter output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            int exit = Host.Program.Run("shell", lines, false, false, out BackendServer server);
            for (int frame = 0; frame < 30; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(2);
            }
            Console.SetOut(_console);
            string log = output.ToString();

            Assert.Equal(0, exit);
            Assert.Contains("GET /cdn/legacy/Game/49718/Song.mp4 -> 200", log);
            Assert.Equal(2, server.LoggedEvents.Count(e => (string)e["type"] == "video.complete"));
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
            }
            Assert.Contains(server.ActivityEnds, end => (string)end["activity_id"] == "49718");
            int wrapUp = log.IndexOf("scene MasteryWrapUp loaded", StringComparison.Ordinal);
            Assert.True(wrapUp > log.IndexOf("POST /Activity/End/ -> 200", StringComparison.Ordinal));
            Assert.True(log.IndexOf("scene MasteryHub loaded", wrapUp, StringComparison.Ordinal) > wrapUp);
        }

        [Fact]
        public void TheBackKeysExitPopupMidSongCancelsTheActivityBackToTheHub()
        {
            string[] lines = File.ReadAllLines(Path.Combine(EngineLoop.AssetsRoot, "..", "host", "inputs", "song-quit.txt"));
            StringWriter output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            int exit = Host.Program.Run("shell", lines, false, false, out BackendServer server);
            for (int frame = 0; frame < 30; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(2);
            }
            Console.SetOut(_console);
            string log = output.ToString();

            Assert.Equal(0, exit);
            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.cancel");
            Assert.DoesNotContain(server.LoggedEvents, e => (string)e["type"] == "activity.complete");
            Assert.DoesNotContain("scene MasteryWrapUp loaded", log);
            Assert.True(log.IndexOf("scene MasteryHub loaded", log.IndexOf("> tap Yes_Button", StringComparison.Ordinal), StringComparison.Ordinal) > 0);
        }
    }
}
