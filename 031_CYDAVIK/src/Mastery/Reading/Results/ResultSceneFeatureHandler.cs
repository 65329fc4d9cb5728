/*
 * Loads the results screen as a feature: it downloads a versioned asset bundle from the CDN,
 * switches to the requested scene if needed, then builds the screen from assets in that bundle.
 * Handle starts a promise chain of LoadResultSceneBundle, LoadResultScene and CreateResultsScreen,
 * and a rejection ends in LoadResultSceneBundleFail, which logs, reports and shows the error
 * popup. The bundle and an error flag are kept in fields for the later steps to read. When the
 * controller reports completion, Dispose tears it down and shows the loading screen again.
 */
using CYDAVIK.CDNServices.V1.Interfaces;
using CYDAVIK.FeatureServices.V1.Core;
using CYDAVIK.FeatureServices.V1.Events;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.SceneServices;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace CYDAVIK.Mastery.Reading.Results
{
    public class ResultSceneFeatureHandler : FeatureHandler<ResultSceneFeatureRequest>
    {
        [Inject]
        private ISceneService _sceneService;

        [Inject]
        private ICDNService _cdnService;

        [Inject]
        private ICDNRequestFactory _cdnRequestFactory;

        [Inject]
        private ILoadingScreenService _loadingScreenService;

        [Inject]
        private IFeatureInvocationFacade _featureInvocationFacade;

        [Inject]
        private IBundleVersionProvider _bundleVersionProviders;

        [Inject]
        private ILogService _logService;

        [Inject]
        private IActivityErrorScreenService _activityErrorScreenService;

        [Inject]
        private IReadingActivityService _activityService;

        private ISceneInfo _sceneInfo;
        /// <summary>
        /// Set by OnResultsSceneLoaded and read by CreateResultsScreen for the prefab and the setup
        /// assets.
        /// </summary>
        private AssetBundle _resultsBundle;
        /// <summary>
        /// Cleared at the start of each Handle and set when the download fails, which makes the
        /// scene change and the screen build do nothing.
        /// </summary>
        private bool _didError;

        private IResultsSceneController _controller;

        public override event FeatureCompleted FeatureCompletedHandler;

        public override IPromise Handle(ResultSceneFeatureRequest featureRequest)
        {
            // Assigning an empty lambda lets CompleteWithException invoke the event without a null
            // check, and drops any subscriber added earlier.
            FeatureCompletedHandler = (f, a) => { };

            _sceneInfo = new SceneInfo(featureRequest.SceneName, true);

            Promise promise = new Promise();
            _didError = false;

            // Runs the three steps in order, each after the previous promise resolves; a rejection
            // skips the rest and reaches LoadResultSceneBundleFail.
            promise.Sequence(
                new System.Func<IPromise>(LoadResultSceneBundle),
                () => LoadResultScene()
            ).Then(() => CreateResultsScreen(featureRequest)).Catch(LoadResultSceneBundleFail);

            return promise;
        }

        private void LoadResultSceneBundleFail(System.Exception exception)
        {
            string errorMessage = "Results Screen failed to load: " + exception;
            _logService.Fatal(errorMessage);
            _activityService.ReportError(ErrorSeverity.ERROR, errorMessage);
            _activityErrorScreenService.ShowPopup(true);
        }

        private IPromise LoadResultSceneBundle()
        {
            Promise promise = new Promise();
            string version = _bundleVersionProviders.GetVersion("ResultsScene");

            // The returned promise is settled only here: resolved once the bundle is stored, or
            // failed with the CDN exception after _didError is set.
            _cdnService.GetAssetBundle(_cdnRequestFactory.Create("ResultsScene/" + version, "Results-Scene-Assets"))
                .Then(assetBundle => OnResultsSceneLoaded(assetBundle, promise)).Catch(exception => OnResultsSceneLoadFailed(exception, promise));
            return promise;
        }

        private void OnResultsSceneLoaded(AssetBundle assetBundle, Promise promise)
        {
            _resultsBundle = assetBundle;
            promise.Resolve();
        }

        private void OnResultsSceneLoadFailed(System.Exception exception, IPromise promise)
        {
            _didError = true;
            promise.Fail(exception);
        }

        private IPromise LoadResultScene()
        {
            // Skips the change when the scene is already open, which avoids a reload, or after a
            // download failure; both cases return an already resolved promise.
            if (_sceneService.CurrentSceneName == _sceneInfo.SceneName || _didError)
            {
                return Promise.Resolved();
            }

            return _sceneService.ChangeScene(_sceneInfo);
        }

        private void CreateResultsScreen(ResultSceneFeatureRequest featureRequest)
        {
            if (_didError) return;

            // Order matters here: lighting is reset first, and the tile and blurt setup assets are
            // injected and initialised against the new root before the controller receives them in
            // Setup.
            ApplyLightSettings();
            ResultsContext resultsContext = Context.GetContext<ResultsContext>();
            GameObject resultsGo = Object.Instantiate(_resultsBundle.LoadAsset<GameObject>("Results_Scene"));
            TileSetupInfo tileSetupInfo = _resultsBundle.LoadAsset<TileSetupInfo>("RS_TileSetupInfo");
            BlurtSetupInfo blurtSetupInfo = _resultsBundle.LoadAsset<BlurtSetupInfo>("RS_BlurtSetupInfo");
            ShadowSetupInfo shadowSetupInfo = _resultsBundle.LoadAsset<ShadowSetupInfo>("RS_ShadowSetupInfo");

            resultsContext.Container.Injector.Inject(tileSetupInfo);
            resultsContext.Container.Injector.Inject(blurtSetupInfo);

            tileSetupInfo.Init(resultsGo.transform);
            blurtSetupInfo.Init(resultsGo.transform);

            IMvcFactory mvcFactory = resultsContext.Container.Resolve<IMvcFactory>();
            IUnityMvcRequest mvcRequest = resultsContext.Container.Resolve<IUnityMvcRequestFactory>()
                .Create()
                .WithRootGameObject(resultsGo);

            // The controller and view are built on the instantiated root, then injected from the
            // results context before Setup runs.
            _controller = mvcFactory.Create<IResultsSceneController, IResultsSceneView>(mvcRequest);

            resultsContext.Container.Injector.Inject(_controller);
            _controller.Setup(featureRequest.ActivityStartResponse, tileSetupInfo, blurtSetupInfo, shadowSetupInfo);

            _controller.ResultsSceneCompleted += OnResultsSceneCompleted;

            // Hidden only once the screen is fully built; Dispose shows it again.
            _loadingScreenService.ShowScreen(false);
        }


        private void ApplyLightSettings()
        {
            RenderSettings.customReflection = null; // No reflection probe
            RenderSettings.ambientMode = AmbientMode.Flat; // Use flat ambient mode (no gradient)
            RenderSettings.ambientLight = Color.black; // Default to black light

            // Adjust ambient light
            RenderSettings.ambientIntensity = 1f; // Full intensity for ambient light

            // Remove reflection intensity
            RenderSettings.reflectionIntensity = 0f; // Remove all reflection from the environment
            // Overrides the black ambient colour set above, so the final ambient light comes from
            // this hex value.
            SetAmbientColor("808080");
        }

        private void SetAmbientColor(string colorHex)
        {
            // Convert the hex string to a Color
            Color ambientColor;
            // TryParseHtmlString requires the leading "#"; on failure only an error is logged, and
            // the out value is still assigned below.
            if (!ColorUtility.TryParseHtmlString("#" + colorHex, out ambientColor))
            {
                Debug.LogError("Failed to parse hex color: " + colorHex);
            }

            // Set the ambient light to the specified color
            RenderSettings.ambientLight = ambientColor;
        }

        private void OnResultsSceneCompleted()
        {
            // Unsubscribing first stops a repeated completion event from running Dispose again
            // through this handler.
            _controller.ResultsSceneCompleted -= OnResultsSceneCompleted;
            Dispose();
        }

        private void OnHandleSequenceException(System.Exception exception)
        {
            Dispose().Catch((disposeException) => OnDisposedWithException(disposeException)).Then(
                OnDisposedWithException,
                exception);
        }

        private void OnDisposedWithException(System.Exception exception)
        {
            CompleteWithException(exception);
        }

        private void CompleteWithException(System.Exception exception)
        {
            FeatureCompletedHandler(this, new FeatureExceptionEventArgs(exception));
        }

        public override IPromise Dispose()
        {
            // The controller exists only if CreateResultsScreen got that far, so after a failed
            // load only the loading screen is shown.
            if (_controller != null)
            {

                _controller.Dispose();
            }
            return _loadingScreenService.ShowScreen(true);
        }
    }
}
