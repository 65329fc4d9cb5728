/*
 * Runs the popup service end to end against two prefab descriptions written into a temporary
 * assets folder. The constructor points the engine loop at that folder, installs the loading,
 * audio and popup installers into a fresh container, resolves the service and waits for its
 * initialization. Dispose puts the engine loop and the previous assets root back and deletes the
 * folder. Each test shows popups through the Run helpers, which tick the engine loop until the
 * UniTask finishes. It then presses buttons found by their label or by their place in the
 * hierarchy, and checks which recorded actions ran and which popups are still open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CYDAVIK.AddressableLoadingFramework.Installers;
using CYDAVIK.AudioService;
using CYDAVIK.MasteryPopupService.Data;
using CYDAVIK.MasteryPopupService.Installers;
using CYDAVIK.MasteryPopupService.Interfaces;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// Sits in the EngineLoop collection, so xUnit runs these tests one after another with the
    /// other classes in it instead of in parallel, because they all reset and tick the same loop.
    /// </summary>
    [Collection("EngineLoop")]
    public class PopupServiceTests : IDisposable
    {
        // The two prefabs the service loads, written to a scratch Assets folder.
        private const string OverlayPrefab = "{\"name\": \"PopupOverlay\", \"components\": [\"UnityEngine.Canvas\"]}";
        /// <summary>
        /// Each "@" field value names a child path in the hierarchy below, for example _label names
        /// Buttons/Template/Label. The button template starts inactive, so the checks that count
        /// only active buttons pass over it.
        /// </summary>
        private const string GenericPopupPrefab = @"{""name"": ""GenericPopup"",
  ""components"": [{""type"": ""CYDAVIK.MasteryPopupService.Popups.GenericPopup"", ""fields"": {
    ""_headerText"": ""@Header"", ""_bodyText"": ""@Body"", ""_closeButton"": ""@Close"",
    ""_iconImages"": [""@Icons/Star"", ""@Icons/Warning"", ""@Icons/Error""],
    ""_buttonTemplate"": ""@Buttons/Template"", ""_buttonContainer"": ""@Buttons""}}],
  ""children"": [
    {""name"": ""Header"", ""components"": [""TMPro.TextMeshProUGUI""]},
    {""name"": ""Body"", ""components"": [""TMPro.TextMeshProUGUI""]},
    {""name"": ""Close"", ""components"": [""UnityEngine.UI.Image"", ""UnityEngine.UI.Button""]},
    {""name"": ""Icons"", ""children"": [{""name"": ""Star""}, {""name"": ""Warning""}, {""name"": ""Error""}]},
    {""name"": ""Buttons"", ""children"": [
      {""name"": ""Template"", ""active"": false,
       ""components"": [""UnityEngine.UI.Image"", ""UnityEngine.UI.Button"",
         {""type"": ""CYDAVIK.MasteryPopupService.Popups.GenericPopupButton"", ""fields"": {
           ""_button"": ""@Buttons/Template"", ""_background"": ""@Buttons/Template"", ""_label"": ""@Buttons/Template/Label"",
           ""_icons"": [""@Buttons/Template/X"", ""@Buttons/Template/Check"", ""@Buttons/Template/Return""]}}],
       ""children"": [{""name"": ""Label"", ""components"": [""TMPro.TextMeshProUGUI""]}, {""name"": ""X""}, {""name"": ""Check""}, {""name"": ""Return""}]}]}]}";

        /// <summary>
        /// Kept so that Dispose can give later tests the assets root they had before this instance
        /// changed it.
        /// </summary>
        private readonly string _previousAssetsRoot;
        /// <summary>
        /// Each instance gets its own folder, named from a GUID in "N" form (32 hex digits, no
        /// hyphens), so two instances never share prefab files.
        /// </summary>
        private readonly string _assets;
        private readonly IMasteryPopupService _service;
        /// <summary>
        /// Holds the words that the popup callbacks add, in the order they ran. The tests compare
        /// it against exactly the actions they expect.
        /// </summary>
        private readonly List<string> _calls = new List<string>();

        /// <summary>
        /// xUnit builds a new instance for every test, so every test gets a fresh folder, container
        /// and service.
        /// </summary>
        public PopupServiceTests()
        {
            EngineLoop.Reset();
            _previousAssetsRoot = EngineLoop.AssetsRoot;
            _assets = Path.Combine(Path.GetTempPath(), "popup_assets_" + Guid.NewGuid().ToString("N"));
            // Both prefab files and AssetsRoot must be in place before Initialize runs at the end
            // of the constructor.
            Directory.CreateDirectory(Path.Combine(_assets, "Addressables"));
            File.WriteAllText(Path.Combine(_assets, "Addressables", "MasteryPopup_PopupOverlayBase.prefab.json"), OverlayPrefab);
            File.WriteAllText(Path.Combine(_assets, "Addressables", "MasteryPopup_GenericPopup.prefab.json"), GenericPopupPrefab);
            EngineLoop.AssetsRoot = _assets;

            // A new container for each test, so no service instance carries over from one test to
            // the next.
            var container = new DiContainer();
            AddressableLoadingFrameworkInstaller.Install(container);
            AudioServiceInstaller.Install(container);
            MasteryPopupServiceInstaller.Install(container);
            _service = container.Resolve<IMasteryPopupService>();
            // Blocks until initialization has finished, so a test can show a popup as soon as it
            // starts.
            Run(_service.Initialize());
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            EngineLoop.AssetsRoot = _previousAssetsRoot;
            // The recursive flag removes the Addressables subfolder and both prefab files along
            // with the root folder.
            Directory.Delete(_assets, true);
        }

        /// <summary>
        /// Ticks the engine loop for at most 200 frames while the task is still pending, sleeping 1
        /// ms between frames. GetResult then hands back the outcome, which rethrows if the task
        /// failed.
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

        /// <summary>
        /// Wraps the typed task in an untyped one that stores the awaited value in a captured
        /// local, so it can reuse the same frame loop. The value is returned once that loop has
        /// run.
        /// </summary>
        private static T Run<T>(UniTask<T> task)
        {
            T result = default;
            Run(UniTask.Create(async () => result = await task));
            return result;
        }

        /// <summary>
        /// Builds a popup with a No button and then a Yes button, plus a close action, each adding
        /// its own word to _calls. Only the body text differs between calls, which lets a test tell
        /// two popups apart.
        /// </summary>
        private GenericPopupConfigData LeavePopup(string body)
        {
            return new GenericPopupConfigData
            {
                HeaderText = "Exit The Game",
                BodyText = body,
                CloseButtonAction = () => _calls.Add("close"),
                PopupIconDefaultImage = GenericPopupConfigData.PopupIconImage.STAR,
                PopupButtonDataList = new List<GenericPopupConfigData.PopupButtonData>
                {
                    new GenericPopupConfigData.PopupButtonData { ButtonOverrideText = "No", ButtonAction = () => _calls.Add("no") },
                    new GenericPopupConfigData.PopupButtonData { ButtonOverrideText = "Yes", ButtonAction = () => _calls.Add("yes") }
                }
            };
        }

        /// <summary>
        /// Single throws when no active button, or more than one, has a text child with this label,
        /// so a match also proves the label is unique on screen.
        /// </summary>
        private static Button ButtonLabelled(string label)
        {
            return UnityEngine.Object.FindObjectsOfType<Button>()
                .Single(b => b.isActiveAndEnabled && b.GetComponentInChildren<TMP_Text>()?.text == label);
        }

        [Fact]
        public void PressingAButtonClosesThePopupAndRunsOnlyThatButtonsAction()
        {
            IPopupHandle handle = Run(_service.ShowGenericPopup(LeavePopup("Leave?")));
            Assert.True(_service.IsPopupOpen(handle));

            ButtonLabelled("Yes").onClick.Invoke();
            // Gives the engine one frame after the click before the state of the popup is checked.
            EngineLoop.Tick();

            // Only "yes" is recorded: the No action and the close action did not run.
            Assert.Equal(new[] { "yes" }, _calls);
            Assert.False(_service.IsPopupOpen(handle));
            Assert.False(_service.IsAnyPopupOpen());
            // No active button is left anywhere, template copies included.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.isActiveAndEnabled);
        }

        [Fact]
        public void TheCloseButtonRunsTheCloseActionAndClosesOnlyItsPopup()
        {
            IPopupHandle first = Run(_service.ShowGenericPopup(LeavePopup("first")));
            IPopupHandle second = Run(_service.ShowGenericPopup(LeavePopup("second")));

            // In the prefab, Body and Close are siblings under the popup root. Going from the
            // "second" body text to its parent therefore reaches that popup's own close button.
            UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Single(t => t.text == "second")
                .transform.parent.Find("Close").GetComponent<Button>().onClick.Invoke();

            // Only the close action ran, and only once, while the first popup stays open.
            Assert.Equal(new[] { "close" }, _calls);
            Assert.True(_service.IsPopupOpen(first));
            Assert.False(_service.IsPopupOpen(second));
        }

        [Fact]
        public void UpdatingAPopupReplacesItsButtonsAndCloseAllRunsNoAction()
        {
            IPopupHandle handle = Run(_service.ShowGenericPopup(LeavePopup("Leave?")));
            var update = LeavePopup("Server Communication Error");
            // Removing index 1 drops Yes, so the update leaves only the No button.
            update.PopupButtonDataList.RemoveAt(1);
            Run(handle.UpdatePopup(update));
            EngineLoop.Tick();

            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.isActiveAndEnabled
                && b.GetComponentInChildren<TMP_Text>()?.text == "Yes");

            _service.CloseAllPopups();

            // An empty list shows that closing everything this way runs no button action and no
            // close action.
            Assert.Empty(_calls);
            Assert.False(_service.IsAnyPopupOpen());
        }
    }
}
