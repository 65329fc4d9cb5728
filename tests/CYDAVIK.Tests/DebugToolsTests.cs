using System;
using System.IO;
using System.Threading;
using AppSpecific.Runtime.Debug.Activity;
using AppSpecific.Runtime.Debug.Activity.Validation;
using CYDAVIK.ActivityFramework;
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Data;
using Cysharp.Threading.Tasks;
using Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace CYDAVIK.Tests
{
    // The debug tools (078, 079, 083) in the shell the host starts, against the server stand-in
    // (Assets/Server/activities/mc-template-00*.json).
    [Collection("EngineLoop")]
    public class DebugToolsTests : IDisposable
    {
        private readonly BackendServer _server = new BackendServer(Path.Combine(EngineLoop.AssetsRoot, "Server")) { Log = TextWriter.Null };
        private readonly DiContainer _shell;

        public DebugToolsTests()
        {
            EngineLoop.Reset();
            var settings = Resources.Load<AppSettings>("ScriptableObjects/AppSettings");
            settings.ServerURL = _server.Url;
            settings.ContentURL = _server.Url + "/cdn/content.json";
            settings.LegacyContentURL = _server.Url + "/cdn/legacy";
            GameObject[] roots = SceneManager.LoadNow("Shell", LoadSceneMode.Single).GetRootGameObjects();
            _shell = SceneContext.Run(roots).Container;
            // The shell is up once the remote loader has read the content's base URL from the server.
            Tick(() => ActivityRemoteLoaderService.RemoteBaseUrl?.StartsWith(_server.Url) == true);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            _server.Dispose();
        }

        private static void Tick(Func<bool> done)
        {
            for (int frame = 0; frame < 600 && !done(); frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(2);
            }
            Assert.True(done());
        }

        private ActivityValidationReport Validate(string cid)
        {
            UniTask<ActivityValidationReport> validation = _shell.Resolve<IActivityValidationService>().ValidateActivity(cid, false);
            Tick(() => validation.Status != UniTaskStatus.Pending);
            return validation.GetAwaiter().GetResult();
        }

        [Fact]
        public void ATemplateActivityWhoseKeysAllExistPassesValidation()
        {
            ActivityValidationReport report = Validate("mc-template-001");

            Assert.True(report.Success, report.Report);
            Assert.StartsWith("mc-template-001: VALIDATION PASSED", report.Report);
        }

        [Fact]
        public void ATemplateActivityWithAMissingWidgetKeyFailsValidationNamingTheKey()
        {
            ActivityValidationReport report = Validate("mc-template-003");

            Assert.False(report.Success);
            Assert.StartsWith("mc-template-003: VALIDATION FAILED", report.Report);
            Assert.Contains("MultipleChoice_TextSelectWidget", report.Report);
        }

        [Fact]
        public void TheDebugPanelStartsAnActivityByItsCidAsTheHubDoes()
        {
            var state = _shell.Resolve<StateContainer>();

            // The options the shell's DebugMenuSetup put on the debug panel.
            var options = _shell.Resolve<ActivityDebugOptions>();
            options.Cid = "mc-template-001";
            options.StartActivityByCid();

            // The activity's state is loaded with the activity's data, as when the hub starts it.
            Tick(() => state.Configuration is ActivityConfiguration);
            Assert.Equal("MultipleChoice", state.Configuration.Identifier);
            Assert.Contains("catalogs/mc-template-001.json", state.Configuration.Data);
        }
    }
}
