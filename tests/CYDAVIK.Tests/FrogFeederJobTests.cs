using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Activities.FrogFeeder.Scripts.Unity;
using Server;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// Frog Feeder played from the app by the host's script (host/inputs/frog-feeder.txt): started by its CID from the debug
    /// panel, a wrong bug confirmed is marked wrong and its feedback plays in order, the right bugs play the correct feedback
    /// and move on, and the last round ends the activity (/Activity/End/) back to the hub.
    /// </summary>
    [Collection("EngineLoop")]
    public class FrogFeederJobTests : HostJobTests
    {
        private readonly HashSet<string> _markedWrong = new HashSet<string>();
        private readonly HashSet<string> _markedRight = new HashSet<string>();

        // Each frame: the words of the bugs showing the wrong-answer or right-answer look.
        private void WatchBugs()
        {
            foreach (FlyController fly in UnityEngine.Object.FindObjectsOfType<FlyController>())
            {
                string material = fly.GetComponentInChildren<MeshRenderer>().sharedMaterials.FirstOrDefault()?.name ?? "";
                (material.Contains("BugIncorrect") ? _markedWrong : material.Contains("BugCorrect") ? _markedRight : null)?.Add(fly.ChoiceText);
            }
        }

        [Fact]
        public void AWrongBugIsMarkedWrongTheRightOnesMoveOnAndTheLastRoundEndsTheActivity()
        {
            EngineLoop.Update += WatchBugs;
            BackendServer server = Run("frog-feeder", out string log);

            Assert.Equal(new[] { "dog" }, _markedWrong);
            Assert.Equal(new[] { "bat", "big" }, _markedRight.OrderBy(w => w));
            // The sounds played: the wrong bug's feedback in order (listen, the matching words, the bug, its wrong-answer line),
            // the right answer's feedback once a round.
            string audio = string.Join(" ", log.Split('\n').Where(l => l.StartsWith("[host] audio ")).Select(l => l.Substring(13).Trim()));
            Assert.Contains("frog_feeder_listen_vo ff_vo_cat_alt ff_vo_hat_alt ff_vo_dog_alt ff_vo_dog_waf ff_vo_instruction", audio);
            Assert.Equal(2, audio.Split(' ').Count(a => a == "ff_vo_correct"));
            lock (server.Calls)
            {
                Assert.Contains(server.Calls, c => c.StartsWith("POST /Activity/End/ -> 200"));
                Assert.Contains(server.Calls, c => c.StartsWith("POST /Hub/Get/ -> 200"));
            }
        }

        [Fact]
        public void TheBackButtonsExitPopupCancelsTheActivityBackToTheHub()
        {
            BackendServer server = Run("frog-feeder-quit", out _);

            lock (server.Calls)
            {
                Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.cancel" && e.ToString().Contains("playerQuit"));
                Assert.Contains(server.Calls, c => c.StartsWith("POST /Hub/Get/ -> 200"));
            }
        }
    }
}
