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
    /// The shell's jobs from boot, started by the host's own start (the server stand-in in-process on 127.0.0.1) and driven by
    /// the host's input scripts (host/inputs); a script fails when what it waits for (a scene, popup, text or server answer) never comes.
    /// </summary>
    [Collection("EngineLoop")]
    public class ShellJobTests : IDisposable
    {
        private readonly TextWriter _console = Console.Out;

        public ShellJobTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            EngineLoop.Reset();
        }

        private static BackendServer Run(string script, bool keepPrefs = false, bool contentDown = false)
        {
            EngineLoop.Reset();
            string[] lines = File.ReadAllLines(Path.Combine(EngineLoop.AssetsRoot, "..", "host", "inputs", script + ".txt"));
            int exit = Host.Program.Run("shell", lines, keepPrefs, contentDown, out BackendServer server);
            // Answers still on their way land in this run's world, not the next one's.
            for (int frame = 0; frame < 30; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(2);
            }
            Assert.Equal(0, exit);
            return server;
        }

        private static bool Saw(BackendServer server, string call)
        {
            lock (server.Calls)
            {
                return server.Calls.Any(c => c.StartsWith(call));
            }
        }

        [Fact]
        public void BootWithTheContentUrlDownShowsTheServerErrorPopupWhoseButtonQuits()
        {
            BackendServer server = Run("content-down", contentDown: true);

            Assert.True(EngineLoop.QuitRequested);
            Assert.False(Saw(server, "GET /cdn/content.json"));
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndTheRightOneSignsIn()
        {
            BackendServer server = Run("login-wrong-password");

            Assert.True(Saw(server, "POST /User/Login/ -> 401"));
            Assert.True(Saw(server, "POST /User/Login/ -> 200"));
        }

        [Fact]
        public void TheSavedTokenSignsInAgainWithoutTheForm()
        {
            Run("login");
            BackendServer server = Run("keep-prefs", keepPrefs: true);

            Assert.False(Saw(server, "POST /User/Login/"));
            Assert.True(Saw(server, "POST /User/ValidateLogin/ -> 200"));
        }

        [Fact]
        public void AnSsoLinkSignsTheStudentIntoTheHubAndLeavingQuits()
        {
            Assert.True(Saw(Run("sso-wrong-code"), "POST /User/SsoLogin/ -> 401"));

            BackendServer server = Run("sso");
            Assert.True(Saw(server, "POST /Hub/Get/ -> 200"));
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void ForgotPasswordOpensThePasswordPage()
        {
            Run("forgot-password");
        }

        [Fact]
        public void ThreeWrongPicturesOpenTheFailedPasswordPopup()
        {
            BackendServer server = Run("picture-password-wrong");

            Assert.False(Saw(server, "POST /Hub/Get/"));
        }

        [Fact]
        public void ANewPicturePasswordIsSavedOrItsRefusalShown()
        {
            Assert.True(Saw(Run("set-password"), "POST /Profile/SavePicturePassword/ -> 200"));
            Assert.True(Saw(Run("set-password-fails"), "POST /Profile/SavePicturePassword/ -> 403"));
        }

        [Fact]
        public void TheHubFillsItsBoxesAndATapLaunchesThatActivityWithEventsLogged()
        {
            BackendServer server = Run("login");

            Assert.True(Saw(server, "POST /Hub/Get/ -> 200"));
            Assert.True(Saw(server, "POST /Activity/Start/ -> 200"));
            string[] events = server.LoggedEvents.Select(e => (string)e["type"]).ToArray();
            Assert.Contains("system.launch", events);
            Assert.Contains("user.authenticate", events);
            Assert.Contains("activity.recommendation", events);
            Assert.True(Saw(server, "POST /Event/Log/ -> 200 sentry-trace"));
        }

        [Fact]
        public void LeavingTheHubGoesBackToChildSelection()
        {
            Run("hub-exit");
        }

        [Fact]
        public void AnSsoLinkWhileSignedInLogsOutFirst()
        {
            BackendServer server = Run("logout");

            Assert.True(Saw(server, "POST /User/SsoLogin/ -> 200"));
        }
    }
}
