using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CYDAVIK.ActivityFramework;
using CYDAVIK.ActivityRemoteLoader.Loader.Data;
using CYDAVIK.ActivityRemoteLoader.Loader.Exceptions;
using CYDAVIK.ActivityRemoteLoader.Loader.Processors;
using CYDAVIK.ActivityRemoteLoader.Loader.Utils;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.ApplicationContentLoading;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.AudioService;
using static CYDAVIK.Core.Analytics.Client.Dispatcher.EventLogRequest;
using CYDAVIK.MasteryAnalyticsService.Activity;
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Runtime;
using CYDAVIK.MasteryPopupService.Data;
using CYDAVIK.MasteryPopupService.Interfaces;
using CYDAVIK.ThemeService;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using Zenject;
using Event = CYDAVIK.Core.Analytics.Client.Dispatcher.EventLogRequest.Event;

namespace CYDAVIK.ActivityRemoteLoader.Loader
{
    /// <summary>
    ///     Implementation for <see cref="IActivityRemoteLoaderService"/>, which handles loading remote
    ///     activities, and obtaining their configurations to start them in the activity state
    /// </summary>
    public class ActivityRemoteLoaderService : IActivityRemoteLoaderService
    {
        #region Addressable Keys

        /// <summary>
        ///     Str used to format the addressable key for legacy activity
        ///     configurations<p/>
        ///     {0} == Legacy Game Type
        /// </summary>
        private const string
            _legacyActivityConfigurationAddressableKeyFormat = "LegacyActivity_{0}_Configuration";

        /// <summary>
        ///     Str for the addressable key for the hub state configuration
        /// </summary>
        private const string _hubStateAddressableKey = "MasteryHub_HubStateConfiguration";

        /// <summary>
        ///     Str for the addressable key for the wrap up screen state configuration
        /// </summary>
        private const string _wrapUpScreenStateAddressableKey = "MasteryWrapUp_WrapUpStateConfiguration";

        #endregion

        #region Configuration Values

        /// <summary>
        ///     Delay time in ms to use between showing the loading screen, and unloading the remote catalog
        /// </summary>
        private const int _unloadDelayTime = 100;

        #endregion

        #region Error Messages

        /// <summary>
        ///     Str for the error to log when calculating stars locally, and falling back to 3<p/>
        ///     {0} == Original Exception Message / Error
        /// </summary>
        private const string _localStarCalculationErrorMessage =
            "There was a problem calculating stars. Setting to 3 \nOriginal Error: \n{0}";

        /// <summary>
        ///     Str to debug log when forcing an CID to be loaded next. <p/>
        /// 
        ///     {0} == Original CID <p/>
        /// 
        ///     {1} == Next CID
        /// </summary>
        private const string _forceCIDMessage =
            "Detected a Force CID flag for CID <color=lime>{0}</color> in Activity Remote Loader. Loading next CID <color=lime>{1}</color> automatically";

        #endregion

        #region Startup Behavior
        
        /// <summary>
        ///     Str for the error dialog message body for when there is a server communication error during InitializeSystem()
        /// </summary>
        private const string ExitGameMsg = "Server Communication Error";

        /// <summary>
        ///     Str for the error dialog message header for when there is a server communication error during InitializeSystem()
        /// </summary>
        private const string ExitGameHeader = "Exit The Game";
     
        /// <summary>
        ///     Str for the error dialog message header's VO for when there is a server communication error during InitializeSystem()
        /// </summary>
        private const string ExitPopupVO = "MasteryHub_narrator_do_you_want_to_sto_s";

        /// <summary>
        ///     Str for the popup button message header's VO for when there is a server communication error during InitializeSystem()
        /// </summary>
        private const string ExitNoButtonVO = "MasteryHub_narrator_no_s";

        /// <summary>
        ///     Str for the popup button message header for when there is a server communication error during InitializeSystem()
        /// </summary>
        private const string ExitNoButtonText = "Quit";

        #endregion

        #region Audio Values

        /// <summary>
        ///     Float for the time to use when transitioning between audio snapshots
        /// </summary>
        private const float _audioSnapshotTransitionTime = 0.5f;

        #endregion

        #region Events

        /// <inheritdoc cref="IActivityRemoteLoaderService.StartActivityPayloadRetrievedEventHandler"/>
        public event IActivityRemoteLoaderService.StartActivityPayloadRetrievedEventHandler
            StartActivityPayloadRetrieved;

        /// <inheritdoc cref="IActivityRemoteLoaderService.CatalogLoadedEventHandler"/>
        public event IActivityRemoteLoaderService.CatalogLoadedEventHandler CatalogLoaded;

        /// <inheritdoc cref="IActivityRemoteLoaderService.ActivityConfigurationLoadedEventHandler"/>
        public event IActivityRemoteLoaderService.ActivityConfigurationLoadedEventHandler ActivityConfigurationLoaded;

        /// <inheritdoc cref="IActivityRemoteLoaderService.ActivityCancelledEventHandler"/>
        public event IActivityRemoteLoaderService.ActivityCancelledEventHandler ActivityCancelled;

        /// <inheritdoc cref="IActivityRemoteLoaderService.ActivityCompletedEventHandler"/>
        public event IActivityRemoteLoaderService.ActivityCompletedEventHandler ActivityCompleted;

        #endregion

        #region static Properties

        /// <inheritdoc cref="IActivityRemoteLoaderService.RemoteBaseUrl"/>
        public static string RemoteBaseUrl { get; private set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// Filled once by the injected method below; every method assumes these are set, so the
        /// service must be resolved through the container.
        /// </summary>
        private APIProcessor _apiProcessor;
        private StateLoaderActions _stateLoaderActions;
        private CatalogLoader _catalogLoader;
        private ThemeService.ThemeService _themeService;
        private AudioService.AudioService _audioService;
        private IMasteryActivityAnalyticsService _activityAnalyticsService;
        private LoadingScreenActions _loadingScreenActions;
        private IMasteryPopupService _masteryPopupService;
        private IClientConfigurationService _clientConfigurationService;
        private IAddressableLoader _addressableLoader;
        /// <summary>
        /// Payload of the activity now running; it is null between the end of one activity and the
        /// start of the next, and UnloadCatalogs returns early when it is null.
        /// </summary>
        private StartActivityPayload _startActivityPayload;
        private string _currentCID;

        /// <summary>
        /// Set from the pretest flag of a non-legacy activity when it starts. It is reset to false
        /// only after CompleteActivity, so a cancelled pretest leaves it true until a later
        /// completion.
        /// </summary>
        private bool _isPretest;

        /// <summary>
        /// When true, the loading screen, starting the activity state and the end-of-activity
        /// reporting are all skipped, and UnloadAndEndActivity only releases assets.
        /// </summary>
        private bool _shouldSkipToEndOfActivity;

        /// <summary>
        ///     <see cref="Dictionary{TKey,TValue}"/> containing all cached <see cref="StartActivityPayload"/>'s <br /><br />
        ///     {Key: <see cref="string"/> CID}, {Value: <see cref="StartActivityPayload"/> payload}
        /// </summary>
        private readonly Dictionary<string, StartActivityPayload> _cachedStartActivityPayloads =
            new Dictionary<string, StartActivityPayload>();



        #endregion

        #region DI

        /// <summary>
        ///     Method to initiate all dependencies for this service
        /// </summary>
        /// <param name="apiProcessor"> <see cref="APIProcessor"/> instance to set </param>
        /// <param name="catalogLoader"> <see cref="CatalogLoader"/> instance to set </param>
        /// <param name="stateLoaderActions"> <see cref="StateLoaderActions"/> instance to set </param>
        /// <param name="themeService"> <see cref="ThemeService.ThemeService"/> instance to set </param>
        /// <param name="audioService">  <see cref="AudioService.AudioService"/> instance to set </param>
        /// <param name="activityAnalyticsService"> <see cref="IMasteryActivityAnalyticsService"/> instance to set </param>
        /// <param name="loadingScreenActions"> <see cref="LoadingScreenActions"/> instance to set </param>
        /// <param name="masteryPopupService"> <see cref="IMasteryPopupService"/> instance to set </param>
        /// <param name="clientConfigurationService"> <see cref="IClientConfigurationService"/> instance to set </param>
        /// <param name="addressableLoader"> <see cref="IAddressableLoader"/> instance to set </param>
        [Inject]
        private void InjectDependencies(APIProcessor apiProcessor, CatalogLoader catalogLoader,
            StateLoaderActions stateLoaderActions, ThemeService.ThemeService themeService, AudioService.AudioService audioService,
            IMasteryActivityAnalyticsService activityAnalyticsService, LoadingScreenActions loadingScreenActions,
            IMasteryPopupService masteryPopupService, IClientConfigurationService clientConfigurationService,
            IAddressableLoader addressableLoader)
        {
            _apiProcessor = apiProcessor;
            _stateLoaderActions = stateLoaderActions;
            _catalogLoader = catalogLoader;
            _themeService = themeService;
            _audioService = audioService;
            _activityAnalyticsService = activityAnalyticsService;
            _loadingScreenActions = loadingScreenActions;
            _masteryPopupService = masteryPopupService;
            _clientConfigurationService = clientConfigurationService;
            _addressableLoader = addressableLoader;
        }

        #endregion

        /// <inheritdoc cref="IActivityRemoteLoaderService.SetRemoteBaseUrl"/>
        public void SetRemoteBaseUrl(string baseUrl)
        {
            RemoteBaseUrl = baseUrl;
        }

        /// <inheritdoc cref="IActivityRemoteLoaderService.ClearStartActivityPayloadCache"/>
        public void ClearStartActivityPayloadCache()
        {
            _cachedStartActivityPayloads.Clear();
        }

        /// <inheritdoc cref="IActivityRemoteLoaderService.GetStartActivityPayload(string)"/>
        public async UniTask<StartActivityPayload> GetStartActivityPayload(string cid)
        {
            // Check the dict for a cached value
            if (_cachedStartActivityPayloads.ContainsKey(cid))
                return _cachedStartActivityPayloads[cid];

            // Request a new payload from the API
            var startActivityPayload = await _apiProcessor.GetSettingsForCid(cid);

            // Store the payload in the dict
            if (_cachedStartActivityPayloads.ContainsKey(cid))
                _cachedStartActivityPayloads[cid] = startActivityPayload;
            else
                _cachedStartActivityPayloads.Add(cid, startActivityPayload);

            // Return the load Start Activity Payload
            return startActivityPayload;
        }

        /// <inheritdoc cref="IActivityRemoteLoaderService.LoadAndStartActivity(string,bool)"/>
        public async UniTask LoadAndStartActivity(string cid, bool skipToEnd = false)
        {
            // Set the skip flag
            _shouldSkipToEndOfActivity = skipToEnd;

            // Set the weight of the audio to the activity
            _audioService.TransitionToSnapshot(Snapshots.Activity, _audioSnapshotTransitionTime);

            // In skip mode no loading screen is shown, which keeps the screen unchanged for an
            // activity that never starts.
            if (!_shouldSkipToEndOfActivity)
                // Show a loading screen
                await _loadingScreenActions.ShowLoadingScreen();

            // Set the activity payload
            _currentCID = cid;

            // A failed request is reported to listeners with a null payload and then rethrown, so
            // the caller still sees the original exception.
            try
            {
                // Obtain the start activity payload
                var startActivityPayload = await GetStartActivityPayload(cid);
                // Set the payload
                _startActivityPayload = startActivityPayload;
            }
            catch (Exception)
            {
                // Signal that the payload has failed to be retrieved
                StartActivityPayloadRetrieved?.Invoke(cid, false, null);
                throw;
            }

            // Signal that the payload has been retrieved
            StartActivityPayloadRetrieved?.Invoke(cid, true, _startActivityPayload);

            // Delete any cached assets from Addressables and the ThemeService
            _themeService.ReleaseNonPersistentAssets();
            // Assets of the previous activity are released before the new activity loads, so
            // non-persistent assets never carry over from one CID to the next.
            _addressableLoader.ReleaseNonPersistentAssets();

            // Start the legacy game flow if the CID is for a legacy games
            // else, start the LCMS flow
            if (_startActivityPayload.IsLegacyGame)
                // Start the legacy activity
                await StartLegacyActivity(cid);
            else
                // Start the activity internally
                await LoadAndStartActivityInternal(cid);
        }

        /// <inheritdoc cref="IActivityRemoteLoaderService.InitializeSystem"/>
        public async UniTask<bool> InitializeSystem()
        {
            // Any failure here, such as a network error, non-JSON text or a missing
            // "payload/api_domains/site_root_url" path, is caught and leads to the quit popup. It
            // never propagates.
            try
            {
                var webRequest =
                    await UnityWebRequest.Get(_clientConfigurationService.GetCDNUrl()).SendWebRequest();
                // Get the url settings reference
                var jObject = JObject.Parse(webRequest.downloadHandler.text);
                // A missing key makes the indexer return null, so a deeper step throws and lands
                // in the catch block; a present key with a JSON null sets the base URL to null.
                var baseUrlString = (string)jObject["payload"]["api_domains"]["site_root_url"];

                // Set the base url to the retrieved value
                SetRemoteBaseUrl(baseUrlString);
                return true;
            }
            catch (Exception exception)
            {
                // The quit popup is not awaited (async void), so this method returns false while
                // the popup is still showing.
                Debug.LogException(exception);
                // Stop the game and kick the user out
                OnQuitButton();
                return false;
            }
        }
        
        /// <summary>
        ///     Method called when the player presses yes on an API Request fail
        /// </summary>
        private async void OnQuitButton()
        {
            // Set the popup data
            var popupData = new GenericPopupConfigData
            {
                BodyText = ExitGameMsg,
                HeaderText = ExitGameHeader,
                CloseButtonAction = ExitApp,
                PopupIconDefaultImage = GenericPopupConfigData.PopupIconImage.WARNING,
                PopupButtonDataList = new List<GenericPopupConfigData.PopupButtonData>(),
                PopupVoiceOverAddressableKey = ExitPopupVO
            };
            
            // Add a "No" button
            var noButton = new GenericPopupConfigData.PopupButtonData
            {
                ButtonAction = ExitApp,
                ButtonColor = GenericPopupConfigData.PopupButtonData.PopupButtonColor.BLUE,
                ButtonOverrideText = ExitNoButtonText,
                ButtonVoiceOverAddressableKey = ExitNoButtonVO,
                ButtonIcon = GenericPopupConfigData.PopupButtonData.PopupButtonIcon.X
            };
            // The close action and the only button both quit, so the popup offers no way to
            // continue.
            popupData.PopupButtonDataList.Add(noButton);

            // Display the popup
            await _masteryPopupService.ShowGenericPopup(popupData);
        }
        
        /// <summary>
        ///     Method for exiting the application
        /// </summary>
        private void ExitApp()
        {
            Application.Quit();
        }

        /// <inheritdoc cref="IActivityRemoteLoaderService.UnloadAndEndActivity"/>
        public async UniTask UnloadAndEndActivity()
        {
            // A game's end reaches here twice (the shell's ActivityEndEvent handler and the legacy game
            // session): a call made while an end is under way does nothing.
            if (_isEndingActivity)
                return;
            _isEndingActivity = true;
            try
            {
                await EndActivityOnce();
            }
            finally
            {
                _isEndingActivity = false;
            }
        }

        private bool _isEndingActivity;

        private async UniTask EndActivityOnce()
        {
            // Store the current cid
            var oldCid = _currentCID;

            // In skip mode the activity was never started, so scores are not sent and no follow-up
            // screen is loaded; only the state is cleared.
            if (_shouldSkipToEndOfActivity)
            {
                await ReleaseAddressables();
                _startActivityPayload = null;
                _currentCID = null;
                return;
            }

            //Start Loading Screen
            _loadingScreenActions.ShowLoadingScreen();

            // Delay the unloading of data to make sure the scene unloading is completed and no dependencies are left
            await UniTask.Delay(_unloadDelayTime, ignoreTimeScale: false,
                cancellationToken: CancellationToken.None);

            // Store the analytics data
            var activityAnalyticsData = _activityAnalyticsService.GetActivityData();

            // A cancelled activity still calls the end endpoint, but with an empty event list, so
            // no scores are recorded for it.
            var scoringEvents = activityAnalyticsData.WasCanceled
                ? new List<Event>()
                : activityAnalyticsData.ScoringEvents;

            // This default stands in if the end request throws, and its Stars value of 0 later
            // triggers the local star calculation.
            var endActivityPayload = new EndActivityPayload { CompletedActivityInfo = new CompletedActivityInfo() };

            // A failed end request is ignored so the user still reaches the wrap-up or hub screen.
            try
            {
                // Send the activity end endpoint
                endActivityPayload =
                    await _apiProcessor.EndActivityForCid(activityAnalyticsData.Id, scoringEvents);
            }
            catch (Exception)
            {
                // ignored
                // The activity end didn't finalize
            }

            // Unload data
            _activityAnalyticsService.ClearActivityData();
            // Catalogs must be unloaded while _startActivityPayload is still set; CompleteActivity
            // clears it afterwards.
            await ReleaseAddressables();

            // The cancel check uses the data read before ClearActivityData, so clearing does not
            // change this choice.
            if (activityAnalyticsData.WasCanceled)
            {
                // Signal that the activity has been cancelled
                ActivityCancelled?.Invoke(oldCid);
                
                // If the activity was cancelled, load the Hub
                await LoadStateConfiguration(_hubStateAddressableKey);
            }
            else
            {
                // Perform post activity completion tasks
                await CompleteActivity(activityAnalyticsData, endActivityPayload);
            }
        }

        /// <summary>
        ///     Unloads all <see cref="ActivitySettings.CatalogUrls"/>
        /// </summary>
        private async UniTask UnloadCatalogs()
        {
            // Cancel if there is no payload, or the activity is legacy
            if (_startActivityPayload == null || _startActivityPayload.IsLegacyGame)
                return;
            
            // Get data from the catalog
            var activitySettings =
                _startActivityPayload.ActivityInfo.ToObject<ActivitySettings>();

            // Validated that the settings are not null + data, if it is invalid, error
            if (activitySettings == null ||
                string.IsNullOrEmpty(activitySettings.ActivityConfigurationAddressableKey))
                throw new InvalidActivitySettingsException(_currentCID);

            // Unload all the catalogs
            foreach (var catalogUrl in activitySettings.CatalogUrls)
                try
                {
                    // Check if the catalog url is external or loaded by the remote url
                    if (!catalogUrl.StartsWith("http"))
                        await _catalogLoader.UnloadCatalog(Path.Combine(RemoteBaseUrl, catalogUrl));
                    else
                        await _catalogLoader.UnloadCatalog(catalogUrl);
                }
                catch (Exception exception)
                {
                    // One failing catalog does not stop the others from unloading.
                    Debug.LogException(exception);
                    Debug.LogWarning($"Failed to unload catalog url {catalogUrl}");
                    continue;
                }
        }

        /// <inheritdoc cref="IActivityRemoteLoaderService.ReleaseAddressables"/>
        public async UniTask ReleaseAddressables()
        {
            // Free all non persistent addressables in the ThemeService
            _themeService.ReleaseNonPersistentAssets();
            // Free all non persistent addressables in the AddressableLoader
            _addressableLoader.ReleaseNonPersistentAssets();
            // Unload catalogs
            await UnloadCatalogs();
        }

        /// <summary>
        /// The result is null unless the payload carries game_data.forced_play.NEXT. Reads
        /// _startActivityPayload, so it must run before the payload is cleared.
        /// </summary>
        private string GetNextCid()
        {
            var gameDataContainer = GetGameDataContainerFromStartActivityPayload();
            var nextCid = CheckGameDataContainerForNextCid(gameDataContainer);
            return nextCid;
        }

        /// <summary>
        /// Legacy and non-legacy payloads keep the forced-play data in different JSON objects.
        /// </summary>
        private GameDataContainer GetGameDataContainerFromStartActivityPayload()
        {
            GameDataContainer gameDataContainer = null;
            if (_startActivityPayload.IsLegacyGame)
                gameDataContainer = _startActivityPayload.LegacyActivityInfo
                    .ToObject<GameDataContainer>();
            else
                gameDataContainer = _startActivityPayload.ActivityInfo.ToObject<GameDataContainer>();

            return gameDataContainer;
        }

        private string CheckGameDataContainerForNextCid(GameDataContainer gameDataContainer)
        {
            string nextCid = null;
            if (gameDataContainer != null)
            {
                var forcedPlay = gameDataContainer.ForcedPlayGameDataContainer;
                if (forcedPlay != null) nextCid = forcedPlay.NextCid;
            }

            return nextCid;
        }
        
        
        /// <summary>
        ///     Method to run when the activity is completed
        /// </summary>
        private async UniTask CompleteActivity(PersistentActivityData activityAnalyticsData,
            EndActivityPayload endActivityPayload)
        {
            // Store the old cid
            var oldCid = _currentCID;

            // Store the nextCid reference
            var nextCid = GetNextCid();

            // Remove references to start activity payload and current cid
            // this is used so that the NEXT button disappears when loading the next screen
            _startActivityPayload = null;
            // Both fields are cleared before the events fire and before the next activity loads,
            // so listeners see no activity as current.
            _currentCID = null;

            // Signal that the activity has been completed
            ActivityCompleted?.Invoke(oldCid);

            // If there is no skipping
            if (nextCid == null)
            {
                // If we are in the pretest, load hub
                if (_isPretest)
                {
                    await LoadStateConfiguration(_hubStateAddressableKey);
                }
                else
                {
                    // Show the wrap up stars using the complete activity payload data
                    await PrepareAndDisplayWrapUpScreen(activityAnalyticsData, endActivityPayload);
                }
            }
            else
            {
                // A forced next CID chains straight into the next activity, skipping the wrap-up
                // screen and the hub.
                Debug.LogFormat(_forceCIDMessage, oldCid, nextCid);
                await LoadAndStartActivity(nextCid);
            }

            // This runs only after the next state or chained activity has loaded. A chained
            // pretest sets the flag, and the flag is then cleared here.
            _isPretest = false;
        }

        /// <summary>
        ///     Method to prepare the data for and display the next wrap up screen
        /// </summary>
        /// <param name="activityAnalyticsData"> Activity data containing local scoring events </param>
        /// <param name="endActivityPayload"> End activity payload containing remote activity scoring data </param>
        private async UniTask PrepareAndDisplayWrapUpScreen(PersistentActivityData activityAnalyticsData,
            EndActivityPayload endActivityPayload)
        {
            // Check to see if the CompletedActivityInfo wasn't defined
            EnsureStarsAreDefinedInPayload(activityAnalyticsData, endActivityPayload);

            // Load the WrapUp state, using serialized endpoint data for the data
            await LoadStateConfiguration(_wrapUpScreenStateAddressableKey,
                JsonConvert.SerializeObject(endActivityPayload.CompletedActivityInfo));
        }

        /// <summary>
        ///     Method to set the default activity payload, and print out a warning if there was a problem.
        /// </summary>
        /// <param name="activityAnalyticsData"> Activity data containing local scoring events </param>
        /// <param name="endActivityPayload"> End activity payload containing remote activity scoring data </param>
        private void EnsureStarsAreDefinedInPayload(PersistentActivityData activityAnalyticsData,
            EndActivityPayload endActivityPayload)
        {
            // A Stars value of 0 means the server gave no value, so it is computed locally.
            if (endActivityPayload.CompletedActivityInfo.Stars != default) return;

            int starsEarned;
            try
            {
                starsEarned = ScoringUtils.CalculateStars(activityAnalyticsData);
            }
            catch (Exception exception)
            {
                Debug.LogWarningFormat(_localStarCalculationErrorMessage, exception.Message);
                // If the local calculation fails, the user gets 3 stars so the wrap-up screen
                // always has a value to show.
                starsEarned = 3;
            }

            endActivityPayload.CompletedActivityInfo.Stars = starsEarned;
        }
        

        /// <summary>
        ///     General method to load a new application state from its addressable state configuration
        /// </summary>
        /// <param name="screenStateAddressableKey"> Addressable key of the state's configuration </param>
        /// <param name="dataOverwrite"> Optional override for the <see cref="StateConfiguration.Data"/> </param>
        private async UniTask LoadStateConfiguration(string screenStateAddressableKey, string dataOverwrite = null)
        {
            // Get the state config with the given config key, and set the data to override if present
            var stateConfigLoader =
                Addressables.LoadAssetAsync<ApplicationStateConfiguration>(screenStateAddressableKey);
            var stateConfig = await stateConfigLoader.Task;
            // The loaded asset is changed in place, so the overridden Data stays on the asset for
            // as long as it remains loaded.
            stateConfig.Data = dataOverwrite ?? stateConfig.Data;

            // Load the state config
            _stateLoaderActions.LoadState(stateConfig);
        }

        /// <summary>
        ///     Internal method for loading and starting an LCMS activity.
        /// </summary>
        /// <param name="cid"> The CID of the activity to load </param>
        /// <exception cref="LoadingActivityStateConfigurationException">
        ///     Thrown if loading the activity configuration fails
        /// </exception>
        /// <exception cref="InvalidActivitySettingsException">
        ///     Thrown if the <see cref="ActivitySettings.ActivityConfigurationAddressableKey"/> is null
        /// </exception>
        private async UniTask LoadAndStartActivityInternal(string cid)
        {
            // Validate that the activity settings exist in the response
            var settings = _startActivityPayload.ActivityInfo.ToObject<ActivitySettings>();
            // The same check as in UnloadCatalogs, so any activity that loads here will also pass
            // at unload time.
            if (settings == null || string.IsNullOrEmpty(settings.ActivityConfigurationAddressableKey))
                throw new InvalidActivitySettingsException(cid);
            
            // Store whether this activity is the pretest
            _isPretest = settings.IsPretest;

            // Load all the catalogs
            foreach (var catalogUrl in settings.CatalogUrls)
            {
                // Relative catalog paths are joined to the remote base URL; any path starting with
                // "http" (https too) is used as given.
                var url = !catalogUrl.StartsWith("http")
                    ? Path.Combine(RemoteBaseUrl, catalogUrl)
                    : catalogUrl;

                try
                {
                    // A catalog that fails to load is reported and skipped, and the activity still
                    // starts, possibly without its content.
                    await _catalogLoader.LoadCatalog(url);
                    CatalogLoaded?.Invoke(cid, true, url);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Debug.LogWarning($"Failed to load catalog url {catalogUrl}");
                    CatalogLoaded?.Invoke(cid, false, url);
                    continue;
                }
            }

            // Configure the theme defined in the payload
            _themeService.ConfigureTheme(settings.ThemeCatalogKey);

            // Start the activity
            await StartActivity(cid, settings.ActivityConfigurationAddressableKey);
        }

        /// <summary>
        ///     Internal method for loading and starting an legacy activity.
        /// </summary>
        /// <param name="cid"> The CID of the activity to load </param>
        /// <exception cref="LoadingActivityStateConfigurationException">
        ///     Thrown if loading the activity configuration fails
        /// </exception>
        /// <exception cref="InvalidActivitySettingsException">
        ///     Thrown if the legacy activity data or its type is missing
        /// </exception>
        private async UniTask StartLegacyActivity(string cid)
        {
            // Retrieve the legacy data from the payload
            var legacyActivitySettings =
                _startActivityPayload.LegacyActivityInfo.ToObject<LegacyActivitySettings>();

            // Validate the result is not null, as it might be missing keys needed for the addressable
            if (legacyActivitySettings?.ActivityData == null ||
                string.IsNullOrEmpty(legacyActivitySettings.ActivityData.Type))
                throw new InvalidActivitySettingsException(cid);

            // Get the legacy configuration addressable key
            var activityConfigurationAddressableKey = string.Format(_legacyActivityConfigurationAddressableKeyFormat,
                legacyActivitySettings.ActivityData.Type);

            // Start the activity
            await StartActivity(cid, activityConfigurationAddressableKey);
        }

        /// <summary>
        ///     Method to start an activity
        /// </summary>
        /// <param name="cid"> The CID of the activity to load </param>
        /// <param name="addressableKey"> Addressable key to use to load the activity state configuration </param>
        /// <exception cref="LoadingActivityStateConfigurationException">
        ///     Thrown if attempting to load the <see cref="ActivityConfiguration"/> with the given addressable key fails
        /// </exception>
        private async UniTask StartActivity(string cid, string addressableKey)
        {
            // Load activity configuration
            var activityConfigurationLoader =
                Addressables.LoadAssetAsync<ActivityConfiguration>(addressableKey);
            // A null result raises a typed exception naming the key, after listeners have been
            // told of the failure.
            var activityConfiguration = await activityConfigurationLoader.Task;
            if (activityConfiguration == null)
            {
                ActivityConfigurationLoaded?.Invoke(cid, false, addressableKey);
                throw new LoadingActivityStateConfigurationException(addressableKey);
            }

            // Signal that the configuration has been loaded successfully
            ActivityConfigurationLoaded?.Invoke(cid, true, addressableKey);

            // Check to see if the activity should run, or should be skipped
            if (_shouldSkipToEndOfActivity) return;

            // Set the SO data to the StartActivity payload
            activityConfiguration.Data = _startActivityPayload.IsLegacyGame
                ? _startActivityPayload.LegacyActivityInfo.ToString()
                : _startActivityPayload.ActivityInfo.ToString();

            // Load the activity state ASSET to set the configuration to start the state
            await _stateLoaderActions.LoadState(activityConfiguration);

            // Stop all sounds from the hub
            _audioService.StopAllSounds();
            // Update the audio levels
            _audioService.TransitionToSnapshot(Snapshots.Default, 0f);
        }
    }
}
