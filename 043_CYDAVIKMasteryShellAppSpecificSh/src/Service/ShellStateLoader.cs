/*
 * Drives the shell app's screen flow. RunApplication logs a launch analytics event and subscribes
 * handlers to login, logout, activity, picture-password, wrap-up and hub-exit events. It then
 * chooses the first screen: an SSO login from the deep link, then a stored-token login, then the
 * login screen. Each handler either unloads the running activity or loads a screen state from an
 * Addressables key through LoadAddressableState, which sends an area-transition analytics event
 * after the load. PlayerPrefs holds the login data ("provider", "user_token" and more) read by the
 * login checks and erased by ClearPlayerPrefs. Handlers are registered before any login attempt,
 * so a login success raised during those attempts can reach OnLogin.
 */
using System.Threading.Tasks;
using CYDAVIK.ActivityFramework;
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.Core.Analytics.Client;
using CYDAVIK.Core.Analytics.Events.Generic.System;
using CYDAVIK.EventsFramework;
using CYDAVIK.Mastery.ChildSelection.PicturePassword.Events;
using CYDAVIK.MasteryAnalyticsService.Application;
using CYDAVIK.MasteryHub.Events;
using CYDAVIK.MasteryLogin.Service;
using CYDAVIK.MasteryReadingWrapUpScreen.Events;
using CYDAVIK.MasteryShell.AppSpecific.Shell.Runtime.IdlePrevention;
using CYDAVIK.MasteryShellGlobalInstallers;
using CYDAVIK.MasteryUserSession.Interfaces;
using CYDAVIK.Mastery.Reading.CrashReporting;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.MasteryShell.AppSpecific.Shell.Runtime.Service
{
	/// <summary>
	/// This class is used to load the intilial state of the CYDAVIK.MasteryShell game, plus any required initialization. 
	/// </summary>
	public class ShellStateLoader : ApplicationRunner
	{
		/// DEPENDENCIES /// 
		private const string _homeschoolProviderKey = "homeschool";
		/// <summary>
		/// All of these are set once by InjectDependencies and used without null checks by
		/// RunApplication and the handlers, so injection must happen before RunApplication.
		/// </summary>
		private StateLoaderActions _stateLoaderActions;
		private ILoginService _loginService;
		private ActivityEvents _activityEvents;
		private PicturePasswordEvents _picturePasswordEvents;
		private WrapUpScreenEvents _wrapUpScreenEvents;
		private IActivityRemoteLoaderService _activityRemoteLoaderService;
		private SsoLoginService _ssoLoginService;
		private IUserSessionService _userSessionService;
		private HubEvents _hubEvents;
		private IMasteryApplicationAnalyticsService _masteryApplicationAnalyticsService;
		private AnalyticsClient _analyticsClient;
		private DeepLinkReceiver _deepLinkReceiver;

		// we have config for state loading state here because of time constraints, ideally these would be scriptable objects or similar
		private const string _loginStateAddressableKey = "MasteryLogin_LoginApplicationConfiguration";
		/// <summary>
		/// These are Addressables addresses of ApplicationStateConfiguration assets, passed to
		/// LoadAddressableState.
		/// </summary>
		private const string _hubStateAddressableKey = "MasteryHub_HubStateConfiguration";
		private const string _childSelectionScreenStateAddressableKey = "MasteryChildSelection_ApplicationConfiguration";
		/// <summary>
		/// Sent as the referrer of every area-transition analytics event this class dispatches.
		/// </summary>
		private const string _referrer = "ShellStateLoader";

		[Inject]
		private void InjectDependencies(StateLoaderActions stateLoaderActions, ILoginService loginService, ActivityEvents activityEvents, 
			PicturePasswordEvents picturePasswordEvents, WrapUpScreenEvents wrapUpScreenEvents,
			IActivityRemoteLoaderService activityRemoteLoaderService, SsoLoginService ssoLoginService, IUserSessionService userSessionService, HubEvents hubEvents,
			IMasteryApplicationAnalyticsService masteryApplicationAnalyticsService, AnalyticsClient analyticsClient, DeepLinkReceiver deepLinkReceiver)
		{
			_stateLoaderActions = stateLoaderActions;
			_loginService = loginService;
			_activityEvents = activityEvents;
			_picturePasswordEvents = picturePasswordEvents;
			_wrapUpScreenEvents = wrapUpScreenEvents;
			_activityRemoteLoaderService = activityRemoteLoaderService;
			_ssoLoginService = ssoLoginService;
			_userSessionService = userSessionService;
			_hubEvents = hubEvents;
			_masteryApplicationAnalyticsService = masteryApplicationAnalyticsService;
			_analyticsClient = analyticsClient;
			_deepLinkReceiver = deepLinkReceiver;
		}

		/// <summary>
		/// The hub is reached directly only by a stored "homeschool" provider or an "ssostudent"
		/// session, and only that branch sends the logged-in analytics event. Any other user goes
		/// to child selection, where a picture-password success later loads the hub.
		/// </summary>
		private void OnLogin()
		{
			var userSession = _userSessionService.GetUserSession();


			if (PlayerPrefs.GetString("provider") == _homeschoolProviderKey || userSession.UserType == "ssostudent")
			{
				_masteryApplicationAnalyticsService.DispatchUserLoggedInEvent(userSession.Id, userSession.UserType);
				LoadAddressableState(_hubStateAddressableKey);

				return;
			}

			LoadAddressableState(_childSelectionScreenStateAddressableKey);
		}

		/// <summary>
		/// Stored credentials are cleared for every logout. The login screen is loaded only for
		/// non-SSO sessions, and an SSO logout loads no state here.
		/// </summary>
		private void OnLogout()
		{
			ClearPlayerPrefs();
			if (!_userSessionService.GetUserSession().SSOLogin)
			{
				LoadAddressableState(_loginStateAddressableKey);
			}
		}

		/// <summary>
		/// After this and the Save call, SavedTokenLoginSuccess finds no "user_token", so the next
		/// launch does not log in silently.
		/// </summary>
		private static void ClearPlayerPrefs()
		{
			PlayerPrefs.DeleteKey("teacher_name");
			PlayerPrefs.DeleteKey("username");
			PlayerPrefs.DeleteKey("user_email");
			PlayerPrefs.DeleteKey("user_token");
			PlayerPrefs.DeleteKey("provider");
			PlayerPrefs.Save();
		}

		private void OnPicturePasswordSuccess()
		{
			LoadAddressableState(_hubStateAddressableKey);
		}

		private void OnActivityEnd()
		{
			// Ending and cancelling an activity are handled identically.
			_activityRemoteLoaderService.UnloadAndEndActivity();
		}

		private void OnExitHub()
		{
			var userSession = _userSessionService.GetUserSession();

			// An SSO student leaving the hub clears the stored login and quits the app. Every
			// other session returns to child selection.
			if (userSession.SSOLogin && userSession.UserType == "ssostudent")
			{
				ClearPlayerPrefs();
				Application.Quit();
				return;
			}

			LoadAddressableState(_childSelectionScreenStateAddressableKey);
		}

		private void OnActivityCancel()
		{
			_activityRemoteLoaderService.UnloadAndEndActivity();
		}

		private void OnWrapUpScreenEnd()
		{
			LoadAddressableState(_hubStateAddressableKey);
		}
		
		/// <summary>
		/// Loads an application state from an addressable config
		/// </summary>
		/// <param name="addressableKey">The addressable key for the state configuration</param>
		private async void LoadAddressableState(string addressableKey)
		{
			// Callers cannot await this method. The analytics event is sent only after LoadState
			// has finished, using the loaded configuration's Identifier and asset name.
			ApplicationStateConfiguration actualStateConfiguration =
				await Addressables.LoadAssetAsync<ApplicationStateConfiguration>(addressableKey).Task;

			// I don't believe we need to release this as it is used elsewhere in the application.

			await _stateLoaderActions.LoadState(actualStateConfiguration);
			_masteryApplicationAnalyticsService.DispatchAreaTransitionEvent(actualStateConfiguration.Identifier, actualStateConfiguration.name, _referrer);
		}

        public override async void RunApplication()
        {
	        // Release builds raise the logger threshold so plain Log messages are dropped while
	        // warnings, errors and exceptions still pass.
	        if (Debug.isDebugBuild == false)
	        {
		        Debug.unityLogger.filterLogType = LogType.Warning;
	        }
	        
	        // The launch event is sent before any login handling, so it is logged once per
	        // RunApplication call regardless of which screen follows.
	        LogSystemLaunchAnalyticEvent();
	        
	        _loginService.OnLoginSuccess(OnLogin);
            
	        _loginService.OnLogoutSuccess(OnLogout);

	        _activityEvents.ActivityEndEvent.Register(OnActivityEnd);
	        _activityEvents.ActivityCancelEvent.Register(OnActivityCancel);
	        _picturePasswordEvents.PicturePasswordSuccessEvent.Register(OnPicturePasswordSuccess);
	        _wrapUpScreenEvents.WrapUpScreenEndEvent.Register(OnWrapUpScreenEnd);
	        _hubEvents.HubExitEvent.Register(OnExitHub);

	        PostAppInitState();
            
            //We check if the provided token auth is made with SSO 
            if (_ssoLoginService.SsoAttemptLogin(_deepLinkReceiver.DeepLink))
            {
                return;
            }
            //With a stored token in the prefs we proceed with the normal login flow
            if (await SavedTokenLoginSuccess())
            {
                OnLogin();
                return;
            }
            
	        // Reached only when neither SSO nor the stored token logged the user in.
	        LoadAddressableState(_loginStateAddressableKey);
        }
        
        /// <summary>
        /// This method fires a onetime event on application boot, which sends the start of the program analytic to the service.
        /// </summary>
        private void LogSystemLaunchAnalyticEvent()
        {
	        // App, device and screen details come from Unity's Application, SystemInfo and Screen.
	        // The browser and geo fields are sent as string.Empty.
	        var appInfo = new AppInfo()
	        {
		        AppName = Application.productName,
		        AppStore = Application.platform.ToString(),
		        AppVersion = Application.version,
		        UnityVersion = Application.unityVersion,
	        };
	        var deviceInfo = new DeviceInfo()
	        {
		        DeviceType = SystemInfo.deviceType.ToString(),
		        DeviceModel = SystemInfo.deviceModel,
		        DeviceUUID = SystemInfo.deviceUniqueIdentifier,
		        DeviceName = SystemInfo.deviceName,
		        OperatingSystem = SystemInfo.operatingSystem,
		        OperatingSystemFamily = SystemInfo.operatingSystemFamily.ToString(),
		        ProcessorCount = SystemInfo.processorCount,
		        ProcessorType = SystemInfo.processorType,
		        SystemMemory = SystemInfo.systemMemorySize,
		        BrowserName = string.Empty,
		        BrowserVersion = string.Empty,
		        UserAgent = string.Empty,
		        Resolution = Screen.currentResolution.ToString(),
		        ConnectionType = Application.internetReachability.ToString(),
	        };
	        var geoInfo = new GeoInfo()
	        {
		        AreaCode = string.Empty,
		        City = string.Empty,
		        ContinentCode = string.Empty,
		        CountryCode = string.Empty,
		        CountryCode3 = string.Empty,
		        CountryName = string.Empty,
		        DmaCode = string.Empty,
		        Latitude = string.Empty,
		        Longitude = string.Empty,
		        PostalCode = string.Empty,
		        Region = string.Empty,
		        TimeZone = string.Empty
	        };

	        var systemLaunchEvent = new SystemLaunchEvent()
	        {
		        AppInfo = appInfo,
		        DeviceInfo = deviceInfo,
		        GeoInfo = geoInfo
	        };
	        
	        _analyticsClient.LogEvent(systemLaunchEvent);
        }
        
		private async Task<bool> SavedTokenLoginSuccess()
		{
			// Because && short-circuits, VerifyToken is called only when "user_token" exists. The
			// result is true only if that verification reports success.
			return PlayerPrefs.HasKey("user_token") && (await _loginService.VerifyToken(PlayerPrefs.GetString("user_token"))).succeeded;
		}

		private void PostAppInitState()
		{

		}
		
		private async Task<bool> HomeschoolLoginSuccess() 
		{
			string login_uuid = "";
			string login_provider = "";
			string login_firstName = "";
			string login_lastName = "";

			if (login_uuid.Length == 0)
			{
				return false;
			}

			if (login_provider.Length < 1 || login_provider != _homeschoolProviderKey)
			{
				return false;
			}

			PlayerPrefs.SetString("provider", login_provider);
			PlayerPrefs.Save();

			return (await _loginService.VerifyHomeschoolToken(login_uuid, login_lastName, login_firstName))
				.succeeded;
		}
	}
}
