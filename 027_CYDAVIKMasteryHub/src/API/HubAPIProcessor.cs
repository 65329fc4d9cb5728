/*
 * Fetches hub state from the server and turns it into a HubInfo. Get posts the local UTC offset
 * through the injected user session service, then CreateHubInfo maps each response section into
 * its data-layer counterpart. Any exception from the request or the mapping is logged and replaced
 * by a HubInfo with no activities, a zeroed meter, Completed FTUE status and an empty node map, so
 * callers of Get receive no exception. Zenject must call InjectDependencies before Get runs, since
 * Get uses the session service it stores.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.MasteryHub.Data;
using CYDAVIK.MasteryUserSession.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.MasteryHub.API
{
    internal class HubAPIProcessor : IHubAPIProcessor
    {
        private const string HubGetEndpoint = "/Hub/Get/";
        private const string TimezoneOffsetKey = "timezone_offset";

        private IUserSessionService _userSessionService;
   
        [Inject]
        private void InjectDependencies(IUserSessionService userSessionService)
        {
            _userSessionService = userSessionService;
        }

        public async UniTask<HubInfo> Get()
        {
            HubInfoResponse hubInfoResponse = null;
            // The offset is taken for the current instant, so it reflects daylight saving;
            // TimeSpan.ToString gives "-05:00:00" for UTC-5 and "05:30:00" for UTC+5:30, with no
            // plus sign.
            var timezoneOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) ;
            Dictionary<string,object> postData = new Dictionary<string, object>
            {
                {TimezoneOffsetKey, timezoneOffset.ToString()}
            };
            try
            {
                hubInfoResponse = await _userSessionService.RequestWithProfile<HubInfoResponse>(HubGetEndpoint, postData, "default");
                return CreateHubInfo(hubInfoResponse);
            }
            catch (Exception ex)
            {
                Debug.LogError("Hub get exception: " + ex);
                return new HubInfo(
                    new List<ActivityInfo>(), 
                    new DailyMeterInfo(0,0),
                    new HubEventsInfo(FtueStatus.Completed),
                    new AdaptiveInfo(""));
            }
        }
        #region Helpers
        /// <summary>
        /// Every section is dereferenced without a null check, so a reply missing activities,
        /// daily_meter, hub_events or adaptive_info throws NullReferenceException here, which Get
        /// catches and turns into the fallback HubInfo.
        /// </summary>
        private HubInfo CreateHubInfo(HubInfoResponse apiResult)
        {
            var activities = new List<ActivityInfo>();
            foreach (var activityResponse in apiResult.ActivityInfoResponses)
            {
                var activityInfo = new ActivityInfo
                {
                    Cid = activityResponse.ActivityId,
                    NodeId = activityResponse.NodeId,
                    CatalogUrls = activityResponse.HubAssetData?.CatalogUrls,
                    BoxArtAddressableKey = activityResponse.HubAssetData?.BoxArtAddressableKey,
                    ActivityType = activityResponse.ActivityType,
                };
                activities.Add(activityInfo);
            }

            var dailyMeterInfo = new DailyMeterInfo(
                apiResult.DailyMeterInfoResponse.PreviousPercentage,
                apiResult.DailyMeterInfoResponse.CurrentPercentage);
            
            var hubEventsInfo = new HubEventsInfo(
                apiResult.HubEventsInfoResponse.FtueStatus);

            var adaptiveInfo = new AdaptiveInfo(apiResult.AdaptiveInfoResponse.NodeMap);
            
            return new HubInfo(activities, dailyMeterInfo, hubEventsInfo,adaptiveInfo);
        }
        #endregion
    }
}
