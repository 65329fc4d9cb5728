using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CYDAVIK.AddressableLoadingFramework.Installers;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;
using Zenject;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// A multiple-choice template activity (062 on 061/063) started from the debug panel by the host's own start and
    /// driven by its input scripts (host/inputs/mc-template*.txt), and the templates' audio service it plays through.
    /// </summary>
    [Collection("EngineLoop")]
    public class TemplateJobTests : HostJobTests
    {
        [Fact]
        public void ARightAnswerThenAWrongAndARightOneEndTheActivityWithItsScores()
        {
            BackendServer server = Run("mc-template", out _);

            JObject end = server.ActivityEnds.Single();
            // Takes each activity.scoring entry's score in summary order, so right, wrong, right
            // gives {1, 0, 1}.
            int[] scores = end["scoring_summary"].Where(e => (string)e["type"] == "activity.scoring").Select(e => (int)e["data"]["scoring_info"]["score"]).ToArray();
            Assert.Equal(new[] { 1, 0, 1 }, scores);
        }

        [Fact]
        public void AStartPayloadThatCannotBeReadCancelsTheActivity()
        {
            BackendServer server = Run("mc-template-unreadable", out _);

            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.cancel" && (string)e["data"]["cancel_reason"] == "deserialization_error");
            // Single() also fails the test unless exactly one activity end reached the server.
            Assert.Empty(server.ActivityEnds.Single()["scoring_summary"]);
        }

        /// <summary>The templates' audio service (059) on the given container, initialized.</summary>
        internal static ITemplatesAudioService TemplatesAudio(DiContainer container)
        {
            EngineLoop.Tick();
            // The installers bind the services the templates audio service depends on; they must
            // come before its own binding is resolved.
            AddressableLoadingFrameworkInstaller.Install(container);
            AudioServiceInstaller.Install(container);
            // AsSingle gives one shared instance per container, so each test's new DiContainer
            // gets its own service.
            container.Bind<ITemplatesAudioService>().To<TemplatesAudioService>().AsSingle();
            ITemplatesAudioService audio = container.Resolve<ITemplatesAudioService>();
            // The service is only handed back once Initialize has completed.
            Await(audio.Initialize());
            return audio;
        }

        internal static void Await(Task task)
        {
            // Ticks at most 300 frames, sleeping 1 ms after each one, and stops early as soon as
            // the task is completed.
            for (int frame = 0; frame < 300 && !task.IsCompleted; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(1);
            }
            // GetResult rethrows a faulted task's own exception rather than an AggregateException.
            task.GetAwaiter().GetResult();
        }

        [Fact]
        public void AWaitWhoseTokenIsAlreadyCancelledStopsTheSound()
        {
            ITemplatesAudioService audio = TemplatesAudio(new DiContainer());
            Task<SoundPlayInstance> playing = audio.PlayAudio("mc_prompt");
            Await(playing);
            bool stopped = false;
            playing.Result.AddSoundStoppedListener(_ => stopped = true);

            // new CancellationToken(true) is already cancelled; the listener registered before the
            // wait records that the wait stopped the sound.
            Await(audio.WaitUntilAudioIsDone(playing.Result, new CancellationToken(true)));
            Assert.True(stopped);
        }

        [Fact]
        public void ASoundConfigThatCannotBeLoadedGivesNoSound()
        {
            // Await would rethrow a fault, so a null result means the unknown config was reported
            // as no sound rather than as an error.
            Task<SoundPlayInstance> playing = TemplatesAudio(new DiContainer()).PlaySoundConfig("NoSuchSoundConfig", new List<string> { "book" });
            Await(playing);
            Assert.Null(playing.Result);
        }
    }
}
