/*
 * Sets up the dependency-injection container for the reading app and then starts the app.
 * OnSetupBindings calls one step per service area in a fixed order. Each step binds interfaces to
 * implementations, runs a bootstrap, or registers JSON type mappings on the shared container that
 * later steps build on. A few steps resolve services while bindings are still being added, so they
 * depend on earlier steps having already run. After setup, OnStart keeps the object alive across
 * scenes and runs the app setup, sending any failure to an overridable handler. Pausing the
 * application flushes game analytics events.
 */
using System;
using CYDAVIK.ApiServices.V1.Core;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.AssetServices.V1.Core;
using CYDAVIK.AssetServices.V1.Interfaces;
using CYDAVIK.AudioServices.V1.Core;
using CYDAVIK.AudioServices.V1.Interfaces;
using CYDAVIK.CacheServices.V1.Core;
using CYDAVIK.CacheServices.V1.Interfaces;
using CYDAVIK.CDNServices.V1.Core;
using CYDAVIK.CDNServices.V1.Interfaces;
using CYDAVIK.CDNServices.V1.Core.Strategies;
using CYDAVIK.CoroutineServices.V1;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.DescriptiveDataServices.V1.Interfaces;
using CYDAVIK.FacadeService;
using CYDAVIK.FacadeService.SpruceMVC.V1.Core;
using CYDAVIK.FacadeService.Unity.V1.Core;
using CYDAVIK.FacadeService.Unity.V1.Interfaces;
using CYDAVIK.FeatureServices.V1.Core;
using CYDAVIK.FeatureServices.V1.Interfaces;
using CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Configuration.Json.V1.Core;
using CYDAVIK.LogServices.Configuration.Json.V1.Interfaces;
using CYDAVIK.LogServices.V1.Core;
using CYDAVIK.LogServices.V1.Interfaces;
using CYDAVIK.LogServices.Unity.V1.Core;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Analytics;
using CYDAVIK.Mastery.Reading.Audio;
using CYDAVIK.Mastery.Reading.BackButton;
using CYDAVIK.Mastery.Reading.FacadeServices;
using CYDAVIK.Mastery.Reading.HelpingHand;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.LoadingScreen;
using CYDAVIK.Mastery.Reading.ActivityErrorScreen;
using CYDAVIK.Mastery.Reading.NativeBackButton;
using CYDAVIK.Mastery.Reading.Quality;
using CYDAVIK.Mastery.Reading.Videos;
using CYDAVIK.Mastery.Reading.LearningAnalytics;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.SceneServices;
using CYDAVIK.Mastery.Reading.TransitionServices;
using CYDAVIK.SpruceMVC;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.SpruceMVC.Unity.KrakenIoc.Core;
using CYDAVIK.UIServices.V1.Core;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.UIServices.V1.Interfaces;
using CYDAVIK.WebServices.V1.Core;
using CYDAVIK.WebServices.Unity.V1.Core;
using CYDAVIK.WebServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Shared.V1.GameSession;
using CYDAVIK.Mastery.Reading.SessionServices;
using CYDAVIK.SessionServices.V1.Core;
using CYDAVIK.SessionServices.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Payloads;
using CYDAVIK.Mastery.Reading.Games;
using CYDAVIK.Mastery.Reading.Results;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.App
{
    /// <summary>
    /// Abstract base for a concrete app context. Subclasses can replace the app setup binding
    /// through BindAppSetup, assign AppSetup before start, or override OnAppSetupFail to change
    /// failure handling.
    /// </summary>
    public abstract class ReadingAppContext : Context
    {
        /// <summary>
        /// Set this before OnStart to use a given setup object. When it is left null, OnStart fills
        /// it from the container's IAppSetup binding.
        /// </summary>
        protected IAppSetup AppSetup { get; set; }

        protected override void OnSetupBindings()
        {
            base.OnSetupBindings();

            // Order matters here. BindJsonServices must come before BindWebServices and
            // BindSessionServices, because both resolve IJsonService at once to register type
            // mappings. BindFacadeSpruceMvcMiddleware resolves IUnityViewInjector, which no step
            // in this class binds, so it must already be registered when that step runs.
            BindContentLoadingService();
            BindTransitionService();
            BindJsonServices();
            BindLogServices();
            BindWebServices();
            BindAssetServices();
            BindCoroutineService();
            BindSessionServices();
            BindScreenServices();
            BindAudio();
            BindCursors();
            BindFeatureServices();
            BindFacadeServices();
            BindSpruceMvc();
            BindFacadeSpruceMvcMiddleware();
            BindActivityErrorPanel();
            BindLoadingScreen();
            BindBackButton();
            BindHelpingHand();
            BindUpdateService();
            BindAppSetup();
            BindManifests();
            BindBundleVersionProviders();
            BindGameServices();
            BindAnalyticsServices();
            BindActivityServices();
            BindSceneServices();
            BindUiControllers();
            BindVideoAnalytics();
        }

        private void BindContentLoadingService()
        {
            Container.Bind<IContentLoadingService>().To<ContentLoadingService>().AsSingleton();
        }

        private void BindTransitionService()
        {
            Container.Bind<IReadingTransitionService>().To<ReadingTransitionService>().AsSingleton();
        }

        /// <summary>
        /// Virtual, so a subclass can bind a different IAppSetup. The override only takes effect
        /// when AppSetup has not been assigned before OnStart.
        /// </summary>
        protected virtual void BindAppSetup()
        {
            Container.Bind<IAppSetup>().To<ReadingAppSetup>().AsSingleton();
        }

        private void BindJsonServices()
        {
            Container.Bind<IJsonService>().To<JsonService>().AsSingleton();
        }

        private void BindLogServices()
        {
            Container.Bind<ILogFormatter>().To<LogFormatter>().AsSingleton();
            Container.Bind<ILogConfigFactory>().To<LogConfigFactory>().AsSingleton();
            Container.Bind<ILogDelegationService>().To<LogDelegationService>().AsSingleton();
            // Every resolution goes through CreateLogService instead of constructing LogService
            // directly. With a transient lifetime, each consumer gets its own instance named after
            // itself, while all of them share the single ILogDelegationService bound above.
            Container.Bind<LogServices.Interfaces.V1.Interfaces.ILogService>().To<LogService>().FromFactoryMethod(CreateLogService).AsTransient();
            Container.Bind<UnityLogWriter>().AsTransient();
        }
        
        /// <summary>
        /// Builds a logger tagged with the full name of the type being injected into. For example,
        /// a logger injected into CYDAVIK.Mastery.Reading.Games.GameFeatureHandler gets that full
        /// name as its type string. The null check covers resolutions that have no inject context;
        /// in that case the name stays the empty string.
        /// </summary>
        private LogServices.Interfaces.V1.Interfaces.ILogService CreateLogService(IInjectContext injectContext)
        {
            var type = string.Empty;

            if (injectContext != null)
            {
                type = injectContext.DeclaringType.FullName;
            }
        
            return new LogService(type, Container.Resolve<ILogDelegationService>());
        }

        private void BindWebServices()
        {
            // Resolving here requires BindJsonServices to have run already. The same serializer
            // instance receives every mapping below.
            IJsonService jsonSerializer = Container.Resolve<IJsonService>();

            Container.Bind<IWebService>().To<WebService>().AsSingleton();
            Container.Bind<IWebRequestFactory>().To<WebRequestFactory>().AsSingleton();
            Container.Bind<IApiService>().To<ApiService>().AsSingleton();
            Container.Bind<IUriProvider>().To<UriProvider>().AsSingleton();
            Container.Bind<IApiServiceConfigProvider>().To<ApiServiceConfigProvider>().AsSingleton();
            // Registers which concrete class the JSON service pairs with each API response
            // interface. The open generic pair covers IApiResponse<T> for any T.
            jsonSerializer.MapInteropType(typeof(IApiResponse), typeof(ApiResponse));
            jsonSerializer.MapInteropType(typeof(IApiRawResponse), typeof(ApiRawResponse));
            jsonSerializer.MapInteropType(typeof(IApiResponse<>), typeof(ApiResponse<>));
            jsonSerializer.MapInteropType(typeof(IResourceEnumeratePayload), typeof(ApiServices.ReadingResourceEnumeratePayload));
            // Bound to one default-constructed instance made here, rather than to a type for the
            // container to build.
            Container.Bind<WebServiceConfiguration>(new WebServiceConfiguration()).AsSingleton();
            Container.Bind<ApiServices.IApiErrorCodes>().To<ApiServices.ApiErrorCodes>().AsSingleton();
        }

        private void BindAssetServices()
        {
            Container.Bind<ICDNService>().To<CDNService>().AsSingleton();
            Container.Bind<ICDNRequestFactory>().To<CDNRequestFactory>().AsSingleton();
            Container.Bind<IAssetBundleStrategy>().To<UnityCacheAssetBundleStrategy>().AsSingleton();
            Container.Bind<IRemoteAssetService>().To<RemoteAssetService>().AsSingleton();
            Container.Bind<ICacheService>().To<CacheService>().AsSingleton();
        }

        private void BindCoroutineService()
        {
            Container.Bind<ICoroutineService>().To<CoroutineService>().AsSingleton();
        }

        private void BindSessionServices()
        {
            // Like BindWebServices, this step resolves IJsonService while bindings are still being
            // made, so it depends on BindJsonServices running first.
            IJsonService jsonSerializer = Container.Resolve<IJsonService>();
            Container.Bind<ISessionService>().To<SessionServices.ReadingSessionService>().AsSingleton();
            Container.Bind<ISessionInfoService>().To<SessionInfoService>().AsSingleton();
            Container.Bind<ITokenCache>().To<PlayerPrefsTokenCache>().AsSingleton();
            jsonSerializer.MapInteropType<IAccountRegistrationResponse, AccountRegistrationResponse>();
            jsonSerializer.MapInteropType<IResumeSessionResponse, ResumeSessionResponse>();
            
            Container.Bind<ISubAccountService>().To<SubAccountService>().AsSingleton();
            jsonSerializer.MapInteropType<ISubAccountInfo, SubAccountInfo>();
            jsonSerializer.MapInteropType<ISubAccountEnumeratePayload, SubAccountEnumeratePayload>();
            jsonSerializer.MapInteropType<ISubAccountCreateResponse, SubAccountCreateResponse>();
            jsonSerializer.MapInteropType<ISubAccountLoginResponse, SubAccountLoginResponse>();
            jsonSerializer.MapInteropType<ISubAccountLogoutResponse, CYDAVIK.SessionServices.V1.Payloads.SubAccountLogoutResponse>();
            jsonSerializer.MapInteropType<ISubAccountProfileResponse, SubAccountProfileResponse>();
        }
        
        private void BindScreenServices()
        {
            Container.Bind<IScreenService>().To<ScreenService>().AsSingleton();
            Container.Bind<IDeviceOrientationDataFactory>().To<DeviceOrientationDataFactory>().AsSingleton();
        }
        
        private void BindAudio()
        {
            Container.Bind<ISoundFactory>().To<SoundFactory>().AsSingleton();
            Container.Bind<ISoundBankResolver>().To<SoundBankResolver>().AsSingleton();
            Container.Bind<IAudioService>().To<CYDAVIK.AudioServices.V1.Core.AudioService>().AsSingleton();
            // Unlike the other audio bindings, ISound has no AsSingleton, so it uses the
            // container's default lifetime.
            Container.Bind<ISound>().To<Sound>();
            
            Container.Bind<IAudioOutputService>().To<VolumeOutputService>().AsSingleton();
            // IVolumeService resolves to the IAudioOutputService singleton cast to IVolumeService,
            // so both interfaces share one VolumeOutputService object. If the IAudioOutputService
            // binding is changed to a type that does not implement IVolumeService, the cast throws
            // InvalidCastException on resolution.
            Container.Bind<IVolumeService>().To<VolumeOutputService>().FromFactoryMethod(injectContext => (IVolumeService)Container.Resolve<IAudioOutputService>()).AsSingleton();
        }

        private void BindCursors()
        {
            Container.Bind<ICursorInputService>().To<CursorInputService>().AsSingleton();
            Container.Bind<ICursorResolver>().To<CursorResolver>().AsSingleton();
            Container.Bind<ICursorService>().To<CursorService>().AsSingleton();
        }
        
        private void BindFeatureServices()
        {
            Container.Bind<IFeatureService>().To<FeatureService>().AsSingleton();
            Container.Bind<Mastery.Reading.Features.IFeatureInvocationFacade>().To<Mastery.Reading.Features.FeatureInvocationFacade>().AsSingleton();
            // Resolved right after its binding. This means the request-to-handler links below are
            // made on the same singleton that every later consumer receives.
            var features = Container.Resolve<IFeatureService>();
            features.Link<Games.GameFeatureRequest, Games.GameFeatureHandler>();
            features.Link<Results.ResultSceneFeatureRequest, Results.ResultSceneFeatureHandler>();
        }

        private void BindFacadeServices()
        {
            Container.Bootstrap<FacadeServiceBootstrap>();
        }

        private void BindSpruceMvc()
        {
            Container.Bootstrap<SpruceMvcUnityKrakenIocBootstrap>();
        }

        private void BindFacadeSpruceMvcMiddleware()
        {
            Container.Bind<IUnityViewInjectorMiddleware>().To<SpruceViewInjectMiddleware>().AsSingleton();
            
            // IUnityViewInjector is not bound in this class, so it must already be registered when
            // this runs. The middleware resolved next is the singleton just bound, and it is
            // registered once on that injector.
            var unityViewInjector = Container.Resolve<IUnityViewInjector>();
            var spruceViewInjectMiddleware = Container.Resolve<IUnityViewInjectorMiddleware>();
            
            unityViewInjector.RegisterMiddleware(spruceViewInjectMiddleware);
        }

        private void BindBackButton()
        {
            // Controllers and views have no AsSingleton while their service does, so they use the
            // container's default lifetime. The error screen, loading screen, helping hand and the
            // clickable and draggable bindings follow the same pattern.
            Container.Bind<IBackButtonController>().To<BackButtonController>();
            Container.Bind<IBackButtonView>().To<BackButtonView>();
            Container.Bind<IBackButtonService>().To<BackButtonService>().AsSingleton();
            Container.Bind<IMasteringReadingBackButtonHandler>().To<MasteringReadingBackButtonHandler>().AsSingleton();
            Container.Bind<ILearningAnalyticsService>().To<LearningAnalyticsService>().AsSingleton();
        }

        private void BindActivityErrorPanel()
        {
            Container.Bind<IActivityErrorScreenController>().To<ActivityErrorScreenController>();
            Container.Bind<IActivityErrorScreenView>().To<ActivityErrorScreenView>();
            Container.Bind<IActivityErrorScreenService>().To<ActivityErrorScreenService>().AsSingleton();
        }

        private void BindManifests()
        {
            Container.Bind<Manifests.IManifestPathResolver>().To<Manifests.ManifestPathResolver>().AsSingleton();
        }

        private void BindBundleVersionProviders()
        {
            Container.Bind<IBundleVersionProvider>().To<BundleVersionProvider>().AsSingleton();
        }

        private void BindGameServices()
        {
            Container.Bootstrap<GameServicesBootstrap>();
            Container.Bind<IGameSessionService>().To<GameSessionService>().AsSingleton();
            Container.Bind<IGameAudioService>().To<GameAudioService>().AsSingleton();
            Container.Bind<IGameSoundBankLocator>().To<GameSoundBankLocator>().AsSingleton();
            Container.Bind<IGameActivityService>().To<GameActivityService>().AsSingleton();
        }
        
        private void BindAnalyticsServices()
        {
            Container.Bind<Mastery.Reading.Analytics.Interfaces.IAnalyticsService>().To<Analytics.AnalyticsService>().AsSingleton();
        }
        
        private void BindActivityServices()
        {
            Container.Bootstrap<ActivityServicesBootstrap>();
        }

        private void BindSceneServices()
        {
            Container.Bind<ISceneService>().To<SceneService>().AsSingleton();
            Container.Bind<ISceneLoader>().To<AsyncSceneLoader>().AsSingleton();
        }

        private void BindUpdateService()
        {
            Container.Bootstrap<UnityUpdateServiceBootstrap>();
        }

        private void BindUiControllers()
        {
            Container.Bind<IClickableController>().To<ClickableController>();
            Container.Bind<IClickableView>().To<ClickableView>();
            Container.Bind<IClickableFactory>().To<ClickableFactory>().AsSingleton();
            Container.Bind<IDraggableController>().To<DraggableController>();
            Container.Bind<IDraggableView>().To<DraggableView>();
            Container.Bind<IDraggableFactory>().To<DraggableFactory>().AsSingleton();
        }

        private void BindLoadingScreen()
        {
            Container.Bind<ILoadingScreenController>().To<LoadingScreenController>();
            Container.Bind<ILoadingScreenView>().To<LoadingScreenView>();
            Container.Bind<ILoadingScreenService>().To<LoadingScreenService>().AsSingleton();
        }
        
        private void BindHelpingHand()
        {
            Container.Bind<IHelpingHandController>().To<HelpingHandController>();
            Container.Bind<IHelpingHandView>().To<HelpingHandView>();
            Container.Bind<IHelpingHandService>().To<HelpingHandService>().AsSingleton();
        }

        private void BindVideoAnalytics()
        {
            Container.Bind<IVideoPlayerLearningAnalyticsReporter>().To<VideoPlayerLearningAnalyticsReporter>().AsSingleton();
            Container.Bind<IQualitySettings>().To<Quality.QualitySettings>().AsSingleton();
        }
        
        protected override void OnStart()
        {
            base.OnStart();
            // Keeps this context's GameObject alive when Unity loads another scene, so this
            // component and its OnApplicationPause handling survive scene changes.
            DontDestroyOnLoad(gameObject);
   
            // A setup assigned before start, for example by a subclass, is kept. Otherwise the
            // IAppSetup binding is resolved, which is ReadingAppSetup unless BindAppSetup is
            // overridden.
            if (AppSetup == null)
            {
                AppSetup = Container.Resolve<IAppSetup>();
            }

            // Start returns a promise-style result, and OnStart returns without waiting for it. A
            // rejected start reaches OnAppSetupFail instead of going unobserved.
            AppSetup.Start().Catch(OnAppSetupFail);
        }

        /// <summary>
        /// Override this to react to a failed setup. The base version only writes the exception to
        /// the Unity console as an error.
        /// </summary>
        protected virtual void OnAppSetupFail(Exception exception)
        {
            Debug.LogError($"Server Connection Failed: {exception}");
        }
        
        /// <summary>
        /// Unity calls this with true when the app is paused and with false when it resumes. Only
        /// the pause flushes game-type analytics events; resuming does nothing.
        /// </summary>
        private void OnApplicationPause(bool Paused)
        {
            if (Paused)
            {
                // Resolved on each pause rather than held in a field. The IReadingActivityService
                // binding is not made directly in this class, so it must be registered by the time
                // a pause occurs.
                Container.Resolve<IReadingActivityService>().FlushAnalyticsEvents(Analytics.Payloads.AnalyticsEventType.Game);
            }
        }
    }
}
