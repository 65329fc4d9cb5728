/*
 * Abstract base for app startup. Setup loads the log configuration, keeps the screen awake,
 * registers device forms and turns three Unity physics flags on; Exit and CrashToHomePage turn
 * them back off. Start then wires the API service with a device_id field, a host, five
 * middlewares, endpoint profiles and the client version, and sets default analytics keys. It then
 * sends a resource enumerate request whose successful result may replace the API host and the
 * retry settings. Subclasses supply the user agent, token, cookie and formatted version strings
 * and may override the later hooks.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.ApiServices.V1.Core;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.CDNServices.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Unity.V1.Core;
using CYDAVIK.LogServices.Configuration.Json.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.LogServices.V1.Interfaces;
using CYDAVIK.LogServices.V1.Options;
using CYDAVIK.Mastery.Reading.ApiServices;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.Analytics.Payloads;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Core;
using CYDAVIK.SessionServices.V1.Interfaces;
using CYDAVIK.UIServices.V1.Core;
using CYDAVIK.UIServices.V1.Interfaces;
using CYDAVIK.WebServices.V1.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.App
{
	public abstract class ReadingAppSetup : IAppSetup
	{
		/// <summary>
		/// Used to resolve each log writer type named in the log config.
		/// </summary>
		[Inject] private readonly IContainer _container;
		[Inject] private readonly ILogConfigFactory _logConfigFactory;
		[Inject] private readonly ILogDelegationService _logDelegationService;
		[Inject] private readonly IScreenService _screenService;

		[Inject] protected ILogService LogService { get; private set; }
		[Inject] protected IApiService ApiService { get; private set; }
		[Inject] protected IApiServiceConfigProvider ApiServiceConfigProvider { get; private set; }
		[Inject] protected ICDNService CdnService { get; private set; }
		[Inject] protected ISessionService SessionService { get; private set; }
		[Inject] protected IJsonService JsonService { get; private set; }

        [Inject] private Analytics.Interfaces.IAnalyticsService _analyticsService;
		[Inject] private ITokenCache _tokenCache;
		[Inject] private ISessionInfoService _sessionInfoService;
		[Inject] private IReadingActivityService _activityService;
		[Inject] private IApiRetryRequestHelper _apiRetryHelper;
		[Inject] protected Features.IFeatureInvocationFacade FeatureInvocationFacade { get; private set; }

        [Inject] protected IHelpingHandService HelpingHandService { get; private set; }
		

		/// <summary>
		/// Must hold an absolute URI before Start, because SetupApiServices passes it to new Uri,
		/// which throws on null or a relative string.
		/// </summary>
		public string ApiHostUrl { get; set; }
        /// <summary>
        /// Sent as the environment argument of the resource enumerate request.
        /// </summary>
        public string Environment { get; set; }

	    /// <summary>
	    /// GetUserAgent feeds the User-Agent header that ReadingRequestSignMiddleware sets on every
	    /// request.
	    /// </summary>
	    public abstract string GetUserAgent();
	    public abstract string GetUserToken();
	    public abstract string GetTrackingCookie();
		public abstract string GetFormattedAppVersion();

		/// <summary>
		/// Null until LoadClientConfig runs during Start, so GetMasteryClientVersion returns null
		/// before then.
		/// </summary>
		private string _masteryAppClientVersion; 
		/// <summary>
		/// Ensures that calling Setup again binds the Unity writer type only once, while the config
		/// is still reloaded and its writers are added to the delegation service again.
		/// </summary>
		private bool _didBindLogWriter = false;

		/// <summary>
		/// Enables transform auto-sync, trigger hits for physics queries and automatic simulation;
		/// Exit and CrashToHomePage set the same three flags back to false.
		/// </summary>
		public virtual void Setup()
		{
			SetupLogging();
			SetupScreen();

		    Physics.autoSyncTransforms = true;
		    Physics.queriesHitTriggers = true;
		    Physics.autoSimulation = true;
        }
		/// <summary>
		/// Order matters: SetupApiServices sets the host and loads the profiles before
		/// SetupAnalyticsServices reads ApiService.Host and before EnumerateResources sends the
		/// first request with the default profile key.
		/// </summary>
		public virtual IPromise Start()
		{
			SetupApiServices();
            SetupAnalyticsServices();
			return EnumerateResources().Then(ProceedToNextArea);
		}

		public virtual void Exit()
		{
		    Physics.autoSyncTransforms = false;
		    Physics.queriesHitTriggers = false;
		    Physics.autoSimulation = false;
		}

		/// <summary>
		/// In the base class this clears only the same three physics flags as Exit.
		/// </summary>
		public virtual void CrashToHomePage()
		{
            Physics.autoSyncTransforms = false;
		    Physics.queriesHitTriggers = false;
		    Physics.autoSimulation = false;
        }

		private void SetupLogging()
		{
			// Debug builds load the Debug log config from Resources; all other builds load the
			// Release one.
			string logConfigName = (Debug.isDebugBuild)? 
				"MasteringReading-LogConfig-Debug":
				"MasteringReading-LogConfig-Release";
			
			TextAsset logConfig = Resources.Load<TextAsset>(logConfigName);

			if (!_didBindLogWriter)
			{
				_logConfigFactory.BindLogWriter(typeof(UnityLogWriter), typeof(UnityLogWriterOptions));
				_didBindLogWriter = true;
			}

			ILogConfig config = _logConfigFactory.LoadConfig(logConfig.text);

			// Each writer listed in the config is resolved from the container by its type, given
			// its configured options and added to the delegation service.
			foreach (ILogWriterConfig writerConfig in config.Writers)
			{
				ILogWriter logWriter = (ILogWriter)_container.Resolve(writerConfig.WriterType);
				logWriter.SetOptions(writerConfig.Options);
				_logDelegationService.AddLogWriter(logWriter);
			}
		}

		private void SetupScreen()
        {
            // Auto lock is off.
            // Reference: https://docs.unity3d.com/ScriptReference/Screen-sleepTimeout.html
		    Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
		    // Three forms are registered with increasing values, the last being positive infinity.
		    _screenService.AddDeviceForm(new DeviceFormFactor("phone", 6f));
			_screenService.AddDeviceForm(new DeviceFormFactor("tablet", 13f));
			_screenService.AddDeviceForm(new DeviceFormFactor("desktop", float.PositiveInfinity));
		}

		private void SetupApiServices()
		{
			//add device id to all requests.
		    ApiService.AddDefaultField("device_id", SystemInfo.deviceUniqueIdentifier);
		    // This is the initial host; CompleteApiServiceSetup may replace it with the
		    // api_root_url that the server returns.
		    ApiService.SetHost(new Uri(ApiHostUrl));

			ApiService.RegisterMiddleware(new SessionSignRequestMiddleware(_tokenCache, _sessionInfoService));
			ApiService.RegisterMiddleware(new SessionInfoResponseMiddleware(_tokenCache, _sessionInfoService, LogService));

			// Passes this setup so the middleware reads the virtual getters, including any
			// overrides in subclasses.
			ApiService.RegisterMiddleware(new ReadingRequestSignMiddleware(this));

			ApiService.RegisterMiddleware(new LogRequestMiddleware(LogService));
			ApiService.RegisterMiddleware(new LogResponseMiddleware(LogService));

			// LoadClientConfig may run after the middlewares are registered, because
			// ReadingRequestSignMiddleware reads the client version at each request, not at
			// registration.
			LoadApiConfig();
            LoadClientConfig();
		}

        private void SetupAnalyticsServices()
        {
            // Uses the same device identifier that is sent as the device_id field on every
            // request.
            string sid = SystemInfo.deviceUniqueIdentifier;
            string host = ApiService.Host.Host;

            string dn = host;
            if(dn.StartsWith("www.")) dn = dn.Substring(4);
            
            // The analytics domain name is remapped from the shared host to the reading host.
            AnalyticsPayload analyticsPayload;
            string analyticsDirtyDomainName = dn;
            // Only these two exact names are remapped; any other host passes through unchanged.
            if (dn == "first-host.example")
                dn = "second-host.example";
            else if (dn == "stage.first-host.example")
                dn = "stage.second-host.example";
            // This warning is logged on every Start, whether or not a remap happened.
            Debug.LogWarning("*** Domain name analytics Hack! Was = (" + analyticsDirtyDomainName + ") changed to = (" + dn + ")");
            // The payload receives both the possibly remapped domain and the unmodified host.
            analyticsPayload = new AnalyticsPayload("MY_READING_ACADEMY", "mra_research", sid, dn, host, "en-US");

            _analyticsService.SetDefaultAnalyticsKeys( analyticsPayload );
        }

		/// <summary>
		/// Clears the existing profiles before loading, so profiles from an earlier load do not
		/// remain; the method is virtual so a subclass can load a different config.
		/// </summary>
		protected virtual void LoadApiConfig()
        {
	        TextAsset apiConfig = Resources.Load<TextAsset>("MasteringReading-APIConfig");

	        ApiService.ClearProfiles();
	        ApiService.LoadProfiles(apiConfig.text);
	    }

	    protected virtual void LoadClientConfig() {
			TextAsset clientConfig = Resources.Load<TextAsset>("MasteringReading-ClientConfig");
			// Only ClientVersion is kept from the deserialized data; it becomes the
			// mastery-client-version header.
			ReadingAppData appData = JsonService.Deserialize<ReadingAppData>(clientConfig.text);
			_masteryAppClientVersion = appData.ClientVersion;
		}

		private IPromise EnumerateResources()
		{
			LogService.Info("Enumerating resources...");

			// The platform argument is the fixed string "default_platform", not the value returned
			// by GetPlatform().
			ResourceEnumerateArgs args = new ResourceEnumerateArgs("default_platform", Environment);
			
			// Uses the default profile from the config provider. Chain runs OnResourcesEnumerated
			// when the request succeeds, and Catch handles a failure.
			return ApiService
			.ResourceEnumerate(ApiServiceConfigProvider.DefaultProfileKey, args)
			.Chain(OnResourcesEnumerated)
			.Catch(OnResourcesEnumerateFailed);
		}

		/// <summary>
		/// A null response is logged as fatal, reported as an error and turned into a failed
		/// promise; any other response goes on to CompleteApiServiceSetup.
		/// </summary>
		private IPromise OnResourcesEnumerated(IApiResponse<IResourceEnumeratePayload> response)
		{
			if (response == null)
			{
				string message = "OnResourceEnumerate: Response was null! This should not happen.";
				LogService.Fatal(message);
			    _activityService.ReportError(ErrorSeverity.ERROR, message);
				return Promise.Failed(new Exception(message));
			}
			LogService.Info("Resources enumerated.");

			return CompleteApiServiceSetup(response.Payload);
		}

		/// <summary>
		/// A failed enumeration is logged and reported as critical, and then handled here, so
		/// Setup still goes on to ProceedToNextArea with the API host it already had.
		/// </summary>
		private void OnResourcesEnumerateFailed(Exception exception)
		{
			string message = $"Resources Enumerate failed, with exception: {exception}";
			LogService.Fatal(message);
            _activityService.ReportError(ErrorSeverity.CRITICAL, message);
		}

		/// <summary>
		/// A missing or malformed api_root_url keeps the current host and still resolves. Because
		/// these paths return early, retry settings are not read for them either.
		/// </summary>
		private IPromise CompleteApiServiceSetup(IResourceEnumeratePayload responsePayload)
		{
			// Retrieve important API domains
			if (!responsePayload.ApiDomains.TryGetValue("api_root_url", out string hostUrl))
			{
				LogService.WarnFormat(
					"AppSetup: Expected \"api_root_url\" to be returned during resource enumerate. Defaulting to the original host value: {0}",
					ApiService.Host);
				return Promise.Resolved();
			}
			// Requires an absolute URI, so a relative value such as "/api" is rejected and the
			// host stays as it was.
			if (!Uri.IsWellFormedUriString(hostUrl, UriKind.Absolute))
			{
				LogService.WarnFormat("AppSetup: The value of \"api_root_url\" returned during resource enumerate is not a valid URI. Value: {0}", hostUrl);
				return Promise.Resolved();
			}

			Uri url = new Uri(hostUrl);
			ApiService.SetHost(url);

			// If the payload is not the reading type, or its Retry map is null or empty, this
			// block is skipped and the retry helper keeps its earlier values.
			if (responsePayload is ReadingResourceEnumeratePayload readingPayload && (readingPayload?.Retry?.Count ?? 0) > 0)
			{
			    // -1 stays for any key that is absent, and TryParse writes 0 when parsing fails;
			    // Setup receives either value unchanged. For example, Retry {delay: "2.5"} gives
			    // Setup(2.5, -1).
			    float time = -1;
			    int attempts = -1;
			    
			    // Keys are compared case-sensitively and any other key is ignored; each value is
			    // turned into text with ToString before parsing.
			    foreach (KeyValuePair<string, object> retryValue in readingPayload.Retry)
			    {
			        if (retryValue.Key == "delay")
			        {
			            float.TryParse(retryValue.Value.ToString(), out time);
			        }

			        if (retryValue.Key == "limit")
			        {
			            int.TryParse(retryValue.Value.ToString(), out attempts);
			        }
			    }
			    
				_apiRetryHelper.Setup(time, attempts);
			}

			return Promise.Resolved();
		}

		/// <summary>
		/// Empty in the base class; Start reaches it through Then after the enumeration promise
		/// chain.
		/// </summary>
		protected virtual void ProceedToNextArea()
		{
		}

		/// <summary>
		/// These fixed strings are sent as the mastery-client-application and
		/// mastery-client-platform headers unless a subclass overrides the methods.
		/// </summary>
		public virtual string GetMasteryApplicationName()
		{
			return "mastery_reading";
		}

		public virtual string GetMasteryClientVersion()
		{
			return _masteryAppClientVersion;
		}

		public virtual string GetPlatform()
		{
			return "windows";
		}
	}
}
