using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// A multiple-choice template activity (062 on 061/063) started from the debug panel by the host's own start and
    /// driven by its input scripts (host/inputs/mc-template*.txt).
    /// </summary>
    [Collection("EngineLoop")]
    public class TemplateJobTests : HostJobTests
    {
        [Fact]
        public void ARightAnswerThenAWrongAndARightOneEndTheActivityWithItsScores()
        {
            BackendServer server = Run("mc-template", out _);

            JObject end = server.ActivityEnds.Single();
            int[] scores = end["scoring_summary"].Where(e => (string)e["type"] == "activity.scoring").Select(e => (int)e["data"]["scoring_info"]["score"]).ToArray();
            Assert.Equal(new[] { 1, 0, 1 }, scores);
        }

        [Fact]
        public void AStartPayloadThatCannotBeReadCancelsTheActivity()
        {
            BackendServer server = Run("mc-template-unreadable", out _);

            Assert.Contains(server.LoggedEvents, e => (string)e["type"] == "activity.cancel" && (string)e["data"]["cancel_reason"] == "deserialization_error");
            Assert.Empty(server.ActivityEnds.Single()["scoring_summary"]);
        }
    }
}
