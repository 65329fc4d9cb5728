/*
 * Runs a round that shows one full-screen video. OnInit creates the workspace widget, gives its
 * backdrop the overlay camera for the "Activity2DOrthographic" layer, and subscribes to its
 * complete, skipped and load-error callbacks. OnStartRound hands control to the widget, which
 * loads the video and may play it. Finishing or skipping the video moves to the next round, and a
 * load failure raises the activity cancel event. OnDeinit removes the same three handlers, so
 * OnInit must have run first.
 */
using CYDAVIK.ActivityFramework;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplateReadingVideoPlayer.Widgets.VideoPlayer;
using CYDAVIK.TemplatesGameLogic.API.RoundTemplates;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplateReadingVideoPlayer
{
    public class ReadingVideoPlayerRoundController : RoundController<NoneRoundControllerData>
    {
        [SerializeField]
        private Transform _workspaceTransform = null;

        private ActivityEvents _activityEvents = null;
        private FullScreenVideoPlayerWidgetController _widgetController = null;

        private const string WorkSpaceWidgetName = "Workspace";

        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider = null;

        public override string GetCameraLayerForInstantiation => "Activity2DOrthographic";

        [Inject]
        private void InjectDependencies(ActivityEvents activityEvents, ITemplateCameraUtilitiesProvider cameraUtilitiesProvider)
        {
            _activityEvents = activityEvents;
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
        }

        public override async UniTask OnInit()
        {
            // The widget created for the "Workspace" layout type must be a
            // FullScreenVideoPlayerWidgetController, or `as` gives null and the calls below throw.
            _widgetController = await WidgetService.CreateWidgetForLayoutType(WorkSpaceWidgetName, _workspaceTransform) as FullScreenVideoPlayerWidgetController;

            // Uses the same layer name as GetCameraLayerForInstantiation, so the widget's backdrop
            // canvas draws with the overlay camera stacked for that layer.
            Camera widgetCamera = _cameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer(GetCameraLayerForInstantiation);

            _widgetController.SetWidgetCamera(widgetCamera);
            _widgetController.AddCompleteCallback(OnVideoComplete);
            _widgetController.AddSkippedCallback(OnVideoSkipped);
            _widgetController.AddVideoLoadErrorCallback(OnVideoLoadError);

            _gameBlockEvent.RaiseEvent(true);
        }

        /// <summary>
        /// A video that fails to load cancels the whole activity, and `?.` skips raising when no
        /// cancel event is set.
        /// </summary>
        private void OnVideoLoadError()
        {
            _activityEvents.ActivityCancelEvent?.RaiseEvent();
        }

        /// <summary>
        /// Skipping and completing both end the round the same way, so either path advances.
        /// </summary>
        private void OnVideoSkipped()
        {
            InvokeNextRoundEvent();
        }

        private void OnVideoComplete()
        {
            InvokeNextRoundEvent();
        }

        public override async UniTask OnDeinit()
        {
            // Removes the same method groups added in OnInit. Delegates compare by target and
            // method, so each removal matches its subscription.
            _widgetController.RemoveCompleteCallback(OnVideoComplete);
            _widgetController.RemoveSkippedCallback(OnVideoSkipped);
            _widgetController.RemoveVideoLoadErrorCallback(OnVideoLoadError);
        }

        public override async UniTask OnStartRound()
        {
            // Loading errors are reported through the load-error callback rather than thrown, so
            // this await returns normally on failure.
            await _widgetController.OnStartRound();
        }

        /// <summary>
        /// A video round has nothing to reset at its end or on retry, so both return completed
        /// tasks.
        /// </summary>
        public override UniTask OnEndRound()
        {
            return UniTask.CompletedTask;
        }

        public override UniTask OnRetryRound()
        {
            return UniTask.CompletedTask;
        }
    }
}
