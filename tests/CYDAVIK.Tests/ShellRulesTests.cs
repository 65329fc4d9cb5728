/*
 * Checks two shell rules without a server: how the hub processor reads or replaces the hub answer,
 * and how a desktop deep link leads to a homeschool sign-in. Both use hand-written fakes of the
 * session and login services that record what they were given; the hub processor is built by the
 * real installer in a fresh Zenject container.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CYDAVIK.MasteryHub.API;
using CYDAVIK.MasteryHub.Data;
using CYDAVIK.MasteryHub.Installers;
using CYDAVIK.MasteryLogin.LoginAPI;
using CYDAVIK.MasteryLogin.Service;
using CYDAVIK.MasteryUserSession.Interfaces;
using Cysharp.Threading.Tasks;
using ImaginationOverflow.UniversalDeepLinking;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using Zenject;

namespace CYDAVIK.Tests
{
    public class ShellRulesTests
    {
        private class FakeSessionService : IUserSessionService
        {
            public string HubJson;
            public Dictionary<string, object> Sent;

            public void SetUserSession(IUserSession userSession) { }

            public IUserSession GetUserSession() => null;

            /// <summary>
            /// Records the arguments and answers with HubJson deserialized into whatever type the
            /// caller asks for. With HubJson null it throws at the call instead of returning a
            /// faulted task, which is the failure the fallback test drives.
            /// </summary>
            public Task<T> RequestWithProfile<T>(string resource, Dictionary<string, object> arguments = null, string profile = "default")
            {
                Sent = arguments;
                if (HubJson == null)
                {
                    throw new InvalidOperationException("server down");
                }
                return Task.FromResult(JsonConvert.DeserializeObject<T>(HubJson));
            }
        }

        private class FakeLoginService : ILoginService
        {
            public string Verified;
            public int LoginSuccesses;

            public void OnLoginSuccess(Action onLoginSuccess) { }
            public void TriggerLoginSuccess() => LoginSuccesses++;
            public void OnLogoutSuccess(Action onLogoutSuccess) { }
            public void TriggerLogoutSuccess() { }
            /// <summary>
            /// Every login route except the homeschool token throws NotSupportedException, so a
            /// deep link taking any other route fails the test.
            /// </summary>
            public UniTask<LoginResponse> LoginWithCredentials(string username, string password) => throw new NotSupportedException();
            public UniTask<LoginResponse> VerifyLoginWithCredentials(string username, string password) => throw new NotSupportedException();
            public UniTask<LoginResponse> VerifyToken(string token) => throw new NotSupportedException();

            public UniTask<LoginResponse> VerifyHomeschoolToken(string token, string profileName, string profileId)
            {
                // Token, profile name and profile id joined by "|" in that order, so one string
                // checks all three.
                Verified = $"{token}|{profileName}|{profileId}";
                return UniTask.FromResult(new LoginResponse { succeeded = true });
            }
        }

        private static IHubAPIProcessor HubProcessor(FakeSessionService session)
        {
            var container = new DiContainer();
            container.Bind<IUserSessionService>().FromInstance(session);
            // Only the session service is bound by hand; everything else the hub processor needs
            // comes from MasteryHubInstaller.
            MasteryHubInstaller.Install(container);
            return container.Resolve<IHubAPIProcessor>();
        }

        [Fact]
        public void HubReadsActivitiesAndFtueStatusFromTheServerAnswer()
        {
            var session = new FakeSessionService
            {
                HubJson = "{\"activities\":[{\"activity_id\":\"c1\",\"node_id\":\"n1\",\"activity_type\":\"book\"," +
                          "\"hub_data\":{\"catalog_urls\":[\"cat1.json\"],\"box_art_addressable_key\":\"art1\"}}]," +
                          "\"daily_meter\":{\"previous_percentage\":20,\"current_percentage\":40}," +
                          "\"hub_events\":{\"ftue_status\":\"in_progress\"},\"adaptive_info\":{\"node_map\":\"m\"}}"
            };

            var info = HubProcessor(session).Get().GetAwaiter().GetResult();

            // The answer's "in_progress" maps to FtueStatus.InProgress, "activity_id" to Cid, and
            // current_percentage 40 to 40f.
            Assert.Equal(FtueStatus.InProgress, info.HubEventsInfo.FtueStatus);
            Assert.Equal("c1", info.Activities[0].Cid);
            Assert.Equal("cat1.json", info.Activities[0].CatalogUrls[0]);
            Assert.Equal(40f, info.DailyMeterInfo.CurrentPercentage);
            // The processor adds a timezone offset to the arguments it sends.
            Assert.True(session.Sent.ContainsKey("timezone_offset"));
        }

        [Fact]
        public void HubFallsBackToCompletedWithNoActivitiesWhenTheRequestFails()
        {
            // A service with no HubJson throws, yet Get still returns a result: a completed
            // first-time status and an empty activity list.
            var info = HubProcessor(new FakeSessionService()).Get().GetAwaiter().GetResult();

            Assert.Equal(FtueStatus.Completed, info.HubEventsInfo.FtueStatus);
            Assert.Empty(info.Activities);
        }

        [Fact]
        public void DesktopDeepLinkLogsInTheHomeschoolProfileItNames()
        {
            var login = new FakeLoginService();
            var receiver = new DeepLinkReceiver(new SsoLoginService(null, login, new FakeSessionService(), null));
            try
            {
                // The link's token, profile_name and profile_uuid must reach
                // VerifyHomeschoolToken, one login success must be triggered, and the provider
                // must be saved to PlayerPrefs.
                DeepLinkManager.Instance.ActivateLink("cydavik://login?provider=homeschool&token=t1&profile_uuid=p7&profile_name=Ana");

                Assert.Equal("t1|Ana|p7", login.Verified);
                Assert.Equal(1, login.LoginSuccesses);
                Assert.Equal("homeschool", PlayerPrefs.GetString("provider"));
            }
            finally
            {
                // Removing the key in finally keeps the saved provider from reaching later tests,
                // even when an assertion fails.
                receiver.Dispose();
                PlayerPrefs.DeleteKey("provider");
            }
        }
    }
}
