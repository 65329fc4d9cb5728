/*
 * Loads a JSON log configuration for UnityLogWriter with two rules: tag "*" at Fatal with the bare
 * message, and tag "Game." at Warning with the tag in front. It then sends four messages from two
 * LogServices through one delegation service, with console output captured. Game.Round's Info
 * falls below Warning and is dropped, and its Warn prints with its tag. Shell matches only the "*"
 * rule, so its Warn is dropped and only the Fatal prints.
 */
using System;
using System.IO;
using CYDAVIK.LogServices.Configuration.Json.V1.Core;
using CYDAVIK.LogServices.Unity.V1.Core;
using CYDAVIK.LogServices.V1.Core;
using CYDAVIK.LogServices.V1.Interfaces;
using Xunit;

namespace CYDAVIK.Tests
{
    public class LogServiceTests
    {
        [Fact]
        public void AConfiguredRuleFiltersByTagAndSeverityThroughTheWriter()
        {
            var factory = new LogConfigFactory();
            // Binding the writer type with its options type lets LoadConfig turn the
            // "UnityLogWriter" entry and its options object into typed settings.
            factory.BindLogWriter(typeof(UnityLogWriter), typeof(UnityLogWriterOptions));
            ILogConfig config = factory.LoadConfig(
                "{\"version\": \"1\", \"writers\": [{\"type\": \"UnityLogWriter\", \"options\": {\"rules\": [" +
                "{\"tag\": \"*\", \"severity\": \"Fatal\", \"format\": \"{message}\"}," +
                "{\"tag\": \"Game.\", \"severity\": \"Warning\", \"format\": \"{tag}: {message}\"}]}}]}");
            var writer = new UnityLogWriter(new LogFormatter());
            writer.SetOptions(config.Writers[0].Options);
            var delegation = new LogDelegationService();
            delegation.AddLogWriter(writer);
            var gameLog = new LogService("Game.Round", delegation);
            var otherLog = new LogService("Shell", delegation);

            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Restored in the finally block, so a throwing log call cannot leave the console
            // redirected for the tests that follow.
            Console.SetOut(output);
            try
            {
                gameLog.Info("info-2f1");
                gameLog.Warn("warn-2f1");
                otherLog.Warn("warn-9c4");
                otherLog.FatalFormat("fatal-{0}", "9c4");
            }
            finally
            {
                Console.SetOut(console);
            }

            string text = output.ToString();
            Assert.DoesNotContain("info-2f1", text);
            Assert.Contains("[Warning] Game.Round: warn-2f1", text);
            Assert.DoesNotContain("warn-9c4", text);
            // The fatal message is labelled "[Error]", and the "*" rule's "{message}" format adds
            // no tag.
            Assert.Contains("[Error] fatal-9c4", text);
        }
    }
}
