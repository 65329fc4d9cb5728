/*
 * Sends video start, complete and cancel analytics events linked to the current activity. The
 * start call takes the activity and round data objects from the activity service and makes a fresh
 * video instance id. A complete or cancel call sends that id once and then drops it. The activity
 * id comes from the object captured at start. The activity, round and question instance ids are
 * read from the shared generator when each event is sent, so they follow any round or question
 * change made while the video plays.
 */
using System;
using CYDAVIK.Core.Analytics.Client;
using CYDAVIK.Core.Analytics.Events.Mastery.Video;
using CYDAVIK.MasteryAnalyticsService.Activity;
using UnityEngine;
using Zenject;

namespace CYDAVIK.MasteryAnalyticsService.Video
{
    internal class VideoAnalyticsService : IVideoAnalyticsService
    {
        [Inject] private IMasteryActivityAnalyticsService _activityAnalyticsService;
        [Inject] private AnalyticsClient _analyticsClient;

        private PersistentActivityData _persistentActivityData;
        private PersistentRoundData _persistentRoundData;
        private string _videoInstanceId;

        public void DispatchVideoStartAnalyticsEvent(string videoId, string videoName, string videoUrl, int videoDuration)
        {
            // These calls never return null here: if no activity or round was started, they log
            // warnings and create default data with new instance ids.
            _persistentActivityData = _activityAnalyticsService.GetActivityData();
            _persistentRoundData = _activityAnalyticsService.GetRoundData();
            
            _videoInstanceId = Guid.NewGuid().ToString();
            
            VideoStartEvent e = new VideoStartEvent
            {
                VideoId = videoId ?? string.Empty,
                VideoName = videoName ?? string.Empty,
                VideoUrl = videoUrl ?? string.Empty,
                VideoDuration = videoDuration,
                VideoInstanceId = _videoInstanceId,
            };
            
            e.Id = GetActivityId();
            e.InstanceId = GetActivityInstanceId();
            e.RoundInstanceId = GetRoundInstanceId();
            e.QuestionInstanceId = GetQuestionInstanceId();
            
            _analyticsClient.LogEvent(e);
        }

        public void DispatchVideoCompleteEvent()
        {
            VideoCompleteEvent e = new VideoCompleteEvent();
            
            // With no preceding start, or after a complete or cancel already used the id, the
            // event is dropped with an error log.
            if (string.IsNullOrEmpty(_videoInstanceId))
            {
                Debug.LogError("Video Start event was never sent!");
                return;
            }
            
            e.VideoInstanceId = _videoInstanceId;
            // Clearing the id makes a second complete or cancel for the same video send nothing.
            _videoInstanceId = null;
            
            e.Id = GetActivityId();
            e.InstanceId = GetActivityInstanceId();
            e.RoundInstanceId = GetRoundInstanceId();
            e.QuestionInstanceId = GetQuestionInstanceId();
            
            _analyticsClient.LogEvent(e);
        }

        public void DispatchVideoCancelEvent(int videoPosition, string cancelReason)
        {
            VideoCancelEvent e = new VideoCancelEvent
            {
                VideoPosition = videoPosition,
                CancelReason = cancelReason ?? string.Empty,
            };
            
            if (string.IsNullOrEmpty(_videoInstanceId))
            {
                Debug.LogError("Video Start event was never sent!");
                return;
            }
            
            e.VideoInstanceId = _videoInstanceId;
            _videoInstanceId = null;
            
            e.Id = GetActivityId();
            e.InstanceId = GetActivityInstanceId();
            e.RoundInstanceId = GetRoundInstanceId();
            e.QuestionInstanceId = GetQuestionInstanceId();
            
            _analyticsClient.LogEvent(e);
        }

        private string GetActivityId()
        {
            if (_persistentActivityData == null)
            {
                return string.Empty;
            }

            return _persistentActivityData.Id;
        }

        private string GetActivityInstanceId()
        {
            if (_persistentActivityData == null)
            {
                return null;
            }

            return _activityAnalyticsService.GetInstanceIdGenerator().ActivityInstanceId;
        }

        /// <summary>
        /// An empty id, which is what ending a round leaves behind, is sent as null. For example, a
        /// round ended while the video plays gives the complete event a null round instance id.
        /// </summary>
        private string GetRoundInstanceId()
        {
            if (_persistentRoundData == null)
            {
                return null;
            }

            string roundInstanceId = _activityAnalyticsService.GetInstanceIdGenerator().RoundInstanceId;
            if (string.IsNullOrEmpty(roundInstanceId))
            {
                return null;
            }
            
            return roundInstanceId;
        }

        /// <summary>
        /// Likewise, a question ended before the video event leaves an empty id, which is sent as
        /// null.
        /// </summary>
        private string GetQuestionInstanceId()
        {
            if (_persistentRoundData == null)
            {
                return null;
            }

            string questionInstanceId = _activityAnalyticsService.GetInstanceIdGenerator().QuestionInstanceId;
            if (string.IsNullOrEmpty(questionInstanceId))
            {
                return null;
            }
            
            return questionInstanceId;
        }
    }
}
