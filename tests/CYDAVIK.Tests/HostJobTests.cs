using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// A job run from the app's start: the host's own start (the server stand-in in-process on 127.0.0.1) plays an input
    /// script from host/inputs; the script fails when what it waits for (a scene, popup, text or server answer) never comes.
    /// </summary>
    public abstract class HostJobTests : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private bool _ran;

        protected HostJobTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            EngineLoop.Reset();
        }

        /// <summary>
        /// Runs host/inputs/{script}.txt to its end; the log is what the app and the host printed. A second run in one
        /// test starts on a fresh engine, as a new start of the app would (the saved PlayerPrefs stay with keepPrefs).
        /// </summary>
        protected BackendServer Run(string script, out string log, bool keepPrefs = false, bool contentDown = false, string program = "shell")
        {
            if (_ran)
            {
                EngineLoop.Reset();
            }
            _ran = true;
            string[] lines = File.ReadAllLines(Path.Combine(EngineLoop.AssetsRoot, "..", "host", "inputs", script + ".txt"));
            StringWriter output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            int exit = Host.Program.Run(program, lines, keepPrefs, contentDown, out BackendServer server);
            // Answers still on their way land in this run's world, not the next one's.
            for (int frame = 0; frame < 30; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(2);
            }
            Console.SetOut(_console);
            log = output.ToString();
            Assert.Equal(0, exit);
            return server;
        }

        /// <summary>
        /// The wrap-up screen loads after the activity's end on the server, and the hub after the wrap-up.
        /// </summary>
        protected static void AssertWrapUpAfterTheEndThenTheHub(string log)
        {
            int end = log.IndexOf("POST /Activity/End/ -> 200", StringComparison.Ordinal);
            int wrapUp = log.IndexOf("scene MasteryWrapUp loaded", StringComparison.Ordinal);
            Assert.True(end >= 0 && wrapUp > end);
            Assert.True(log.IndexOf("scene MasteryHub loaded", wrapUp, StringComparison.Ordinal) > wrapUp);
        }

        /// <summary>
        /// The activity ended once on the server, as activityId, then the wrap-up screen (none when wrapUp is false) and the
        /// hub came; gives back the end the server saw.
        /// </summary>
        protected static JObject AssertEndedOnceThenWrapUpAndHub(BackendServer server, string log, string activityId, bool wrapUp = true)
        {
            JObject end;
            lock (server.Calls)
            {
                Assert.Single(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
                end = Assert.Single(server.ActivityEnds);
            }
            Assert.Equal(activityId, (string)end["activity_id"]);
            if (wrapUp)
            {
                AssertWrapUpAfterTheEndThenTheHub(log);
            }
            else
            {
                int ended = log.IndexOf("POST /Activity/End/ -> 200", StringComparison.Ordinal);
                Assert.DoesNotContain("scene MasteryWrapUp loaded", log.Substring(ended));
                Assert.Contains("scene MasteryHub loaded", log.Substring(ended));
            }
            return end;
        }

        /// <summary>
        /// Each line appears in the log after the one before it.
        /// </summary>
        protected static void AssertInOrder(string log, params string[] lines)
        {
            int at = 0;
            foreach (string line in lines)
            {
                int next = log.IndexOf(line, at, StringComparison.Ordinal);
                Assert.True(next >= 0, line + " not seen after the lines before it");
                at = next + line.Length;
            }
        }
    }
}
