/*
 * Runs host input scripts end to end against the in-process backend and checks afterwards what the
 * backend was or was not asked for. Most tests rely on the script failing by itself when something
 * never shows, so a bare Run call is the whole test; Saw adds checks on the backend's recorded
 * call strings.
 */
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
    public class ShellJobTests : HostJobTests
    {
        /// <summary>
        /// Matches by prefix, so a call can be checked by method and path alone, or together with
        /// its status and whatever the backend records after it.
        /// </summary>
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
            BackendServer server = Run("content-down", out _, contentDown: true);

            // A quit was requested, and the content JSON was never fetched.
            Assert.True(EngineLoop.QuitRequested);
            Assert.False(Saw(server, "GET /cdn/content.json"));
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndTheRightOneSignsIn()
        {
            Run("login-wrong-password", out _);
        }

        [Fact]
        public void TheSavedTokenSignsInAgainWithoutTheForm()
        {
            // The first run saves the sign-in; the second keeps player prefs and must reach the
            // hub without posting to the login endpoint.
            Run("login", out _);
            BackendServer server = Run("keep-prefs", out _, keepPrefs: true);

            Assert.False(Saw(server, "POST /User/Login/"));
        }

        [Fact]
        public void AnSsoLinkSignsTheStudentIntoTheHubAndLeavingQuits()
        {
            // The wrong-code script is a run of its own; only the valid link's run is checked for
            // a quit request.
            Run("sso-wrong-code", out _);

            Run("sso", out _);
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void AnSsoCodeWithBase64PaddingIsSentWhole()
        {
            Run("sso-padded-code", out string log);

            Assert.Contains("<- {\"provider\":\"clever\",\"code\":\"bm90LWEtY29kZQ==\"}", log);
        }

        [Fact]
        public void ForgotPasswordOpensThePasswordPage()
        {
            Run("forgot-password", out _);
        }

        [Fact]
        public void ThreeWrongPicturesOpenTheFailedPasswordPopup()
        {
            BackendServer server = Run("picture-password-wrong", out _);

            // After the failed attempts the hub is never requested.
            Assert.False(Saw(server, "POST /Hub/Get/"));
        }

        [Fact]
        public void ANewPicturePasswordIsSavedOrItsRefusalShown()
        {
            Run("set-password", out string log);
            // The confirmation's voice prompt plays once when the view first shows.
            Assert.Single(log.Split('\n'), l => l.Trim() == "[host] audio narr_WantPicture");
            Run("set-password-fails", out _);
        }

        [Fact]
        public void TheHubFillsItsBoxesAndATapLaunchesThatActivityWithEventsLogged()
        {
            BackendServer server = Run("login", out _);

            Assert.True(Saw(server, "POST /Activity/Start/ -> 200"));
            // Only the events' types are compared, and in any order.
            string[] events = server.LoggedEvents.Select(e => (string)e["type"]).ToArray();
            Assert.Contains("system.launch", events);
            Assert.Contains("user.authenticate", events);
            Assert.Contains("activity.recommendation", events);
            Assert.True(Saw(server, "POST /Event/Log/ -> 200 sentry-trace"));
        }

        [Fact]
        public void LeavingTheHubGoesBackToChildSelection()
        {
            Run("hub-exit", out _);
        }

        [Fact]
        public void AnSsoLinkWhileSignedInLogsOutFirst()
        {
            Run("logout", out _);
        }
    }
}
