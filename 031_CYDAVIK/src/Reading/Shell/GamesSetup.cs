/*
 * Launches a game inside the games shell. Setup takes the API host from the client configuration.
 * ProceedToNextArea then points the CDN at the legacy root, fills the platform and video-extension
 * variables, reads the game CID from the state container's configuration JSON and asks the feature
 * facade to load it. Failures on that path, whether thrown or reported later by the load promise,
 * go to OnGameLoadException, which logs them and offers a popup whose button ends the activity.
 * All services here are resolved from the static ZenjectContainer.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.ActivityRemoteLoader.Loader;
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Runtime;
using CYDAVIK.MasteryPopupService.Data;
using CYDAVIK.MasteryPopupService.Interfaces;
using Zenject;

namespace CYDAVIK.Reading.Shell
{
    using Mastery.Reading.App;
    using Newtonsoft.Json.Linq;
    using UnityEngine;

    public class GamesSetup : ReadingAppSetup
    {
		const string BadConnectionMsg = "Server Communication Error";
        const string BadConnectionHeader = "Return To Hub";
        const string ReturnButtonText = "Return";
        
        /// <summary>
        /// Must be assigned before Setup runs; while it is null each ?. lookup below yields null,
        /// so no API host or CDN URL is found and no popup service can be resolved.
        /// </summary>
        public static DiContainer ZenjectContainer;
        
        public override void Setup()
        {
            // Null when the container or the configuration service is missing; assigned before
            // base.Setup runs.
            ApiHostUrl = ZenjectContainer?.Resolve<IClientConfigurationService>()?.GetBaseUrl();
            
            base.Setup();
        }
        
        protected override void ProceedToNextArea()
        {
            string legacyCdn = ZenjectContainer?.Resolve<IClientConfigurationService>()?.GetLegacyCDNUrl();
            
            // A null URL throws ArgumentNullException, which the ArgumentException clause catches;
            // a malformed or relative string throws UriFormatException. Either way the CDN root
            // stays unset and no game is loaded.
            Uri cdnRootUri;
            try{
                cdnRootUri = new Uri(legacyCdn);
            }catch(ArgumentException ex){
                OnGameLoadException(ex);
                return;
            }catch(UriFormatException ex){
                OnGameLoadException(ex);
                return;
            }
            CdnService.SetRoot(cdnRootUri, string.Empty);
            
            CdnService.SetVariable("{platform}", GetPlatform());
            CdnService.SetVariable("{videoExtension}", "mp4");
            
            string cidToLaunch;
            try{
                cidToLaunch = GetCidToLaunch();
            }catch(Exception ex){
                OnGameLoadException(ex);
                return;
            }
            // GetCidToLaunch throws rather than returning empty when configuration data is
            // missing; that case is caught above and also ends in the popup.
            if(string.IsNullOrWhiteSpace(cidToLaunch)){
                OnGameLoadException(new ArgumentException("No game CID to load found in navigation parameters."));
                return;
            }
            
            LogService.Info($"Loading game with CID: {cidToLaunch}");
            HelpingHandService.Initialize();
            // Failures that surface later through the load promise go to the same handler as the
            // synchronous ones above.
            FeatureInvocationFacade.LoadGame(cidToLaunch, "").Catch(OnGameLoadException);
        }

        /// <summary>
        /// Returns ActivityInfo.Id from the configuration Data JSON, and throws when the container,
        /// its Configuration or the Data string is missing or empty. An Id that is null or blank is
        /// returned as is, and the caller rejects it.
        /// </summary>
        private string GetCidToLaunch()
        {
            var stateContainer = ZenjectContainer?.Resolve<StateContainer>();
            if (stateContainer?.Configuration != null &&
                !string.IsNullOrEmpty(stateContainer.Configuration.Data))
            {
                var configPayload = JsonService
                    .Deserialize<ReadingActivityStartResponse<JToken>>(stateContainer.Configuration.Data);
                return configPayload.ActivityInfo.Id;
            }

            throw new Exception(
                "Legacy Redadin we can't found a Data in the stateContainer to lookup a CID");
        }

        /// <summary>
        /// These four overrides return fixed strings regardless of session or device.
        /// </summary>
        public override string GetUserAgent()
        {
            return "mock user agent";
        }

        public override string GetUserToken()
        {
            return "USER_TOKEN_PLACEHOLDER";
        }

        public override string GetTrackingCookie()
        {
            return "cookiemonster";
        }

        public override string GetFormattedAppVersion()
        {
            return "v10";
        }

        /// <summary>
        /// ShowBadConnectionPopup is async void and is not awaited, so the fatal log is written
        /// straight away.
        /// </summary>
        void OnGameLoadException(Exception exception)
        {
            ShowBadConnectionPopup();
            LogService.Fatal($"Game load failed with exception: {exception}");
        }
        

        /// <summary>
        /// Builds an error popup whose close action and single Return button both call ReturnToHub;
        /// when IMasteryPopupService cannot be resolved, nothing is shown.
        /// </summary>
        private async void ShowBadConnectionPopup()
        {
            var popupConfigData = new GenericPopupConfigData
            {
                BodyText = BadConnectionMsg,
                HeaderText = BadConnectionHeader,
                CloseButtonAction = ReturnToHub,
                PopupIconDefaultImage = GenericPopupConfigData.PopupIconImage.ERROR,
                PopupButtonDataList = new List<GenericPopupConfigData.PopupButtonData>()
            };

            var returnButton = new GenericPopupConfigData.PopupButtonData
            {
                ButtonAction = ReturnToHub,
                ButtonColor = GenericPopupConfigData.PopupButtonData.PopupButtonColor.BLUE,
                ButtonOverrideText = ReturnButtonText,
                ButtonIcon = GenericPopupConfigData.PopupButtonData.PopupButtonIcon.RETURN
            };
            
            popupConfigData.PopupButtonDataList.Add(returnButton);

            var popupManager = ZenjectContainer?.Resolve<IMasteryPopupService>();
            if (popupManager != null)
            {
                await popupManager.ShowGenericPopup(popupConfigData);
            }
        }

        /// <summary>
        /// Unloads and ends the current activity through the remote loader service.
        /// </summary>
        private async void ReturnToHub()
        {
            await ZenjectContainer.Resolve<IActivityRemoteLoaderService>().UnloadAndEndActivity();
        }
    }
}
