/*
 * Exercises the shell's user session, client configuration, analytics dispatch and pausable delay
 * with the real installers in a Zenject container. EngineLoop's loop and assets root and the pause
 * flag are static and shared across tests, so the constructor resets the loop and Dispose
 * unpauses, restores the root and resets again. The analytics test adds a one-shot HttpListener on
 * a free loopback port and pumps frames until it has served the event batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using CYDAVIK.Core.Analytics.Client;
using CYDAVIK.Core.Mastery.Extensions.AsyncExtensions;
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.MasteryAnalyticsService.Application;
using CYDAVIK.MasteryAnalyticsService.Installers;
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Installers;
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Runtime;
using CYDAVIK.MasteryUserSession.Classes;
using CYDAVIK.MasteryUserSession.Events;
using CYDAVIK.MasteryUserSession.Exceptions;
using CYDAVIK.MasteryUserSession.Installer;
using CYDAVIK.MasteryUserSession.Interfaces;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Zenject;

namespace CYDAVIK.Tests
{
    // The shell's services: user session, client configuration, analytics dispatch, pausable delay.
    [Collection("EngineLoop")]
    public class ShellServicesTests : IDisposable
    {
        /// <summary>
        /// Captured when the test instance is built, before any test changes it, so Dispose can put
        /// it back.
        /// </summary>
        private readonly string _assetsRoot = EngineLoop.AssetsRoot;
        /// <summary>
        /// xUnit builds a new instance for each test, so each gets its own directory name; only the
        /// framerate test creates the directory.
        /// </summary>
        private readonly string _tempAssets = Path.Combine(Path.GetTempPath(), "shell-services-" + Guid.NewGuid().ToString("N"));

        public ShellServicesTests()
        {
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            // Clears the pause flag even when a test failed while paused, so later delays are not
            // left stuck.
            AsyncExtensions.SetPauseState(false);
            EngineLoop.AssetsRoot = _assetsRoot;
            EngineLoop.Reset();
            if (Directory.Exists(_tempAssets))
            {
                Directory.Delete(_tempAssets, true);
            }
        }

        private static DiContainer Shell(ServiceClient serviceClient)
        {
            var container = new DiContainer();
            container.Bind<ServiceClient>().FromInstance(serviceClient);
            MasteryAnalyticsServiceInstaller.Install(container);
            MasteryUserSessionInstaller.Install(container);
            // ResolveRoots creates the bindings marked non-lazy, so services that hook themselves
            // up on construction exist before the test resolves anything.
            container.ResolveRoots();
            return container;
        }

        private static UserSession Teacher()
        {
            // Two classrooms: c1 with p1, and c2 with p2 and p3; "member-7" is what analytics
            // later reports as member_id.
            var first = new Classroom("c1", new List<IProfile> { new Profile("p1", "Ann", 1, 4) }, "Room 1");
            var second = new Classroom("c2", new List<IProfile> { new Profile("p2", "Bo", 2, 5), new Profile("p3", "Cy", 3, 6) }, "Room 2");
            return new UserSession("member-7", UserSession.UserTypes.Teacher, false, "token", "Ms T", new List<IClassroom> { first, second });
        }

        [Fact]
        public void TheUserSessionStoresTheSessionAndTheChosenClassroomAndProfileAndTellsOfEachChange()
        {
            DiContainer container = Shell(new ServiceClient());
            var service = container.Resolve<IUserSessionService>();
            int sessionChanges = 0, profileChanges = 0;
            container.Resolve<UserSessionChangeEvent>().Register(() => sessionChanges++);
            container.Resolve<UserProfileChangeEvent>().Register(() => profileChanges++);
            UserSession session = Teacher();

            service.SetUserSession(session);
            // Choosing c2 narrows Profiles to p2 and p3; the classroom and profile choices
            // together raise the profile event once.
            session.SetClassroom("c2");
            session.SetProfile("p3");

            Assert.Same(session, service.GetUserSession());
            Assert.Equal(1, sessionChanges);
            Assert.Equal(new[] { "p2", "p3" }, session.Profiles.ConvertAll(p => p.Id));
            Assert.Equal("p3", session.SelectedProfile.Id);
            Assert.Equal(1, profileChanges);

            // p1 belongs to c1, not the chosen c2, so selecting it throws and p3 stays selected.
            Assert.Throws<UserSessionSetProfileException>(() => session.SetProfile("p1"));
            Assert.Equal("p3", session.SelectedProfile.Id);
            // Selecting all classrooms lists every profile again, in classroom order.
            session.SelectAllClassrooms();
            Assert.Equal(new[] { "p1", "p2", "p3" }, session.Profiles.ConvertAll(p => p.Id));
        }

        [Fact]
        public void AProfileRequestWithoutAChosenProfileIsRefused()
        {
            DiContainer container = Shell(new ServiceClient());
            var service = container.Resolve<IUserSessionService>();
            service.SetUserSession(Teacher());

            // No classroom or profile was chosen on this session.
            Task<JObject> request = service.RequestWithProfile<JObject>("/Hub/Get/");

            // The task is already faulted when returned, so its Exception, an AggregateException,
            // wraps the session's exception; a task still running would have a null Exception and
            // fail this check.
            Assert.IsType<UserSessionRequestException>(request.Exception?.InnerException);
        }

        [Fact]
        public void WithoutTheAppSettingsAssetTheFramerateFallsBackTo60()
        {
            // An empty assets root holds no settings asset, so the service falls back to its
            // default.
            Directory.CreateDirectory(_tempAssets);
            EngineLoop.AssetsRoot = _tempAssets;

            Assert.Equal(60, new ClientConfigurationService().GetTargetFramerate());
        }

        [Fact]
        public void AnAnalyticsEventIsPostedToEventLogWithTheSessionAndTheUserOfTheSession()
        {
            // As in the app, the dispatch's async work continues on the frame loop, not on the test runner's context.
            EngineLoop.Tick();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string path = null;
            NameValueCollection form = null;
            // Serves exactly one request, stores its form body and path, and answers "{}" with the
            // default 200 status.
            Task served = Task.Run(async () =>
            {
                HttpListenerContext context = await listener.GetContextAsync();
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    form = HttpUtility.ParseQueryString(await reader.ReadToEndAsync());
                }
                path = context.Request.Url.AbsolutePath;
                byte[] body = Encoding.UTF8.GetBytes("{}");
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                context.Response.Close();
            });
            var serviceClient = new ServiceClient();
            serviceClient.SetHandler("default", new CydavikApiRequestHandler("http://127.0.0.1:" + port + "/api"));
            DiContainer container = Shell(serviceClient);
            var analytics = container.Resolve<IMasteryApplicationAnalyticsService>();
            // Dispatching before StartSession is refused, so StartSession has to come first.
            Assert.Throws<TrackerNotStartedException>(() => analytics.DispatchAreaTransitionEvent("hub", "Hub", "login"));

            analytics.StartSession();
            UserSession session = Teacher();
            container.Resolve<IUserSessionService>().SetUserSession(session);
            // The event's client context takes member_id from the session and user_id from the
            // selected profile, so both choices come before the dispatch.
            session.SetClassroom("c1");
            session.SetProfile("p1");
            analytics.DispatchAreaTransitionEvent("hub", "Hub", "login");
            for (int frame = 0; frame < 500 && !served.IsCompleted; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(5);
            }

            Assert.True(served.IsCompleted, "no request reached the server within 500 frames");
            Assert.Equal("/api/Event/Log/", path);
            JObject sent = JObject.Parse(form["args"]);
            // Single fails unless the batch holds exactly one event.
            JToken logged = sent["events"].Single();
            Assert.Equal("area.transition", (string)logged["type"]);
            // destination_id is the dispatch's first argument and referrer its third.
            Assert.Equal("hub", (string)logged["data"]["destination_id"]);
            Assert.Equal("login", (string)logged["data"]["referrer"]);
            Assert.Equal("member-7", (string)logged["client_context"]["member_id"]);
            Assert.Equal("p1", (string)logged["client_context"]["user_id"]);
            Assert.False(string.IsNullOrEmpty((string)logged["client_context"]["session_id"]));
            // The batch-level device_id and the event's own must agree.
            Assert.Equal((string)sent["device_id"], (string)logged["client_context"]["device_id"]);
        }

        [Fact]
        public void APausableDelayCountsOnlyUnpausedFrames()
        {
            // One second of unpaused frame time. Thirty paused ticks of 0.1 s add nothing; 8
            // unpaused ticks reach 0.8 s and leave it pending; 5 more reach 1.3 s and it has
            // succeeded, so the checks bracket 1.0 s rather than pinning the exact frame.
            UniTask delay = 1f.PausableDelay();

            AsyncExtensions.SetPauseState(true);
            for (int frame = 0; frame < 30; frame++)
                EngineLoop.Tick(0.1f);
            Assert.Equal(UniTaskStatus.Pending, delay.Status);

            AsyncExtensions.SetPauseState(false);
            for (int frame = 0; frame < 8; frame++)
                EngineLoop.Tick(0.1f);
            Assert.Equal(UniTaskStatus.Pending, delay.Status);

            for (int frame = 0; frame < 5; frame++)
                EngineLoop.Tick(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, delay.Status);
        }

        [Fact]
        public void ACanceledPausableDelayThrows()
        {
            var cancellation = new CancellationTokenSource();
            UniTask delay = 5f.PausableDelay(cancellation.Token);
            EngineLoop.Tick(0.1f);

            // Cancelled after 0.1 s of a 5 s delay; two more ticks run before the result is read,
            // and GetResult then throws OperationCanceledException or a subtype.
            cancellation.Cancel();
            EngineLoop.Tick(0.1f);
            EngineLoop.Tick(0.1f);

            Assert.ThrowsAny<OperationCanceledException>(() => delay.GetAwaiter().GetResult());
        }
    }
}
