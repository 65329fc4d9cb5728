/*
 * Tests star calculation from scoring events, catalog load, unload and reload through
 * CatalogLoader, and a cancelled state load. The asynchronous tests drive their UniTasks by hand
 * through Run, which ticks the shared EngineLoop, so each of them resets that loop first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CYDAVIK.ActivityRemoteLoader.Loader.Utils;
using CYDAVIK.ApplicationContentLoading;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.ApplicationStateLoader.Installers;
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.Core.Analytics.Client.Dispatcher;
using CYDAVIK.Core.Analytics.Events.Mastery.Activity;
using CYDAVIK.MasteryAnalyticsService.Activity;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Zenject;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel, so two tests never tick the static
    /// EngineLoop at once.
    /// </summary>
    [Collection("EngineLoop")]
    public class ActivityLoadingTests
    {
        /// <summary>
        /// The first correct scoring events score 1 and the next wrong ones score 0, followed by
        /// otherEvents hint events; for example, (2, 1, 1) gives scores 1, 1, 0 and then one hint.
        /// </summary>
        private static PersistentActivityData Activity(int correct, int wrong, int otherEvents = 0)
        {
            var events = new List<EventLogRequest.Event>();
            for (int i = 0; i < correct + wrong; i++)
            {
                var scoring = new ActivityScoringEvent { ScoringInfo = new ScoringData { Score = i < correct ? 1 : 0 } };
                events.Add(new EventLogRequest.Event { Type = "activity.scoring", Data = scoring });
            }
            for (int i = 0; i < otherEvents; i++)
                events.Add(new EventLogRequest.Event { Type = "activity.hint", Data = "hint" });
            return new PersistentActivityData { ScoringEvents = events };
        }

        /// <summary>
        /// The cases place the steps between 77 and 76 of 100 correct (3 to 2 stars) and between 50
        /// and 49 (2 to 1); with no scoring events the expected result is 3 stars.
        /// </summary>
        [Theory]
        [InlineData(10, 0, 3)]
        [InlineData(77, 23, 3)]
        [InlineData(76, 24, 2)]
        [InlineData(50, 50, 2)]
        [InlineData(49, 51, 1)]
        [InlineData(0, 0, 3)]
        public void StarsFollowTheShareOfCorrectScoringEvents(int correct, int wrong, int stars)
        {
            // Every case adds five hint events, so the expected stars hold only if those events
            // stay out of the share.
            Assert.Equal(stars, ScoringUtils.CalculateStars(Activity(correct, wrong, otherEvents: 5)));
        }

        /// <summary>
        /// Ticks at most 200 frames, sleeping 1 ms each, while the task is Pending; GetResult then
        /// rethrows the task's exception or cancellation into the test.
        /// </summary>
        private static void Run(UniTask task)
        {
            for (int frame = 0; frame < 200 && task.Status == UniTaskStatus.Pending; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(1);
            }
            task.GetAwaiter().GetResult();
        }

        [Fact]
        public void ACatalogIsUnloadedAndReloadedByTheUrlItWasLoadedWith()
        {
            EngineLoop.Reset();
            string url = Path.Combine(Path.GetTempPath(), "catalog_" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(url, "{\"keys\": [\"ActivityLoadingTests_Key\"]}");
            using (var loader = new CatalogLoader())
            {
                // Queries the locators again on each call, so each assert sees the state after the
                // latest load or unload.
                Func<bool> registered = () => Addressables.ResourceLocators.Any(l => l.Keys.Contains("ActivityLoadingTests_Key"));

                Run(loader.LoadCatalog(url));
                Assert.True(registered());

                Run(loader.UnloadCatalog(url));
                Assert.False(registered());

                // The kept map is registered again: the file is not read a second time.
                File.Delete(url);
                Run(loader.LoadCatalog(url));
                Assert.True(registered());
            }
        }

        /// <summary>
        /// Show and Hide complete at once, so the state load never waits on a screen.
        /// </summary>
        private sealed class PlainLoadingScreen : LoadingScreen
        {
            public override UniTask Show() => UniTask.CompletedTask;
            public override UniTask Hide() => UniTask.CompletedTask;
            public override void Report(float value) { }
        }

        [Fact]
        public void ACanceledStateLoadEndsCanceledAndNotAsLoaded()
        {
            EngineLoop.Reset();
            var container = new DiContainer();
            ApplicationStateLoaderInstaller.Install(container, new GameObject("Loading").AddComponent<PlainLoadingScreen>());
            ApplicationStateConfiguration hub = null;
            Run(UniTask.Create(async () => hub = await Addressables.LoadAssetAsync<ApplicationStateConfiguration>("MasteryHub_HubStateConfiguration")));

            // The token is already cancelled; ThrowsAny also accepts subclasses of
            // OperationCanceledException.
            UniTask load = container.Resolve<StateLoaderActions>().LoadState(hub, new CancellationToken(true));
            Assert.ThrowsAny<OperationCanceledException>(() => Run(load));
        }
    }
}
