using System;
using System.IO;
using System.Threading;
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
        /// Runs host/inputs/{script}.txt to its end; the log is what the app and the host printed.
        /// </summary>
        protected BackendServer Run(string script, out string log)
        {
            string[] lines = File.ReadAllLines(Path.Combine(EngineLoop.AssetsRoot, "..", "host", "inputs", script + ".txt"));
            StringWriter output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            int exit = Host.Program.Run("shell", lines, false, false, out BackendServer server);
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
    }
}
