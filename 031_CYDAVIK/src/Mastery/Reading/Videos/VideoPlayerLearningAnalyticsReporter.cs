/*
 * Records video playback analytics. Start, completion and skip reports go through a video
 * analytics service resolved from a static Zenject container. Pause, unpause and tap events go to
 * LearningAnalyticsService. Start only sends an event when the resolved StateContainer has
 * non-empty configuration data, and that call is what enables later completion and skip reports.
 */
using CYDAVIK.ApplicationStateLoader;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.MasteryAnalyticsService.Video;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using System;
using CYDAVIK.Mastery.Reading.LearningAnalytics;
using UnityEngine;
using Zenject;

namespace CYDAVIK.Mastery.Reading.Videos
{
    public class VideoPlayerLearningAnalyticsReporter : LearningAnalyticsReporterBase, IVideoPlayerLearningAnalyticsReporter
    {
        /// <summary>
        /// While this is null, LogStartVideo resolves nothing and sends no event.
        /// </summary>
        public static DiContainer ZenjectContainer;

        private IVideoAnalyticsService _videoAnalyticsService;

        private MutableTuple<VideoPlayerStartEvent, DateTime> _videoStartInfo { get; set; }
        private MutableTuple<AnalyticsEvent, DateTime> _videoPauseInfo { get; set; }

        private const string _videoSkipCancelReason = "player_skip";
        
        public void LogStartVideo(long videoTimeTotal, string videoName, string videoUrl)
        {
            StateContainer container = ZenjectContainer?.Resolve<StateContainer>();
            if (container?.Configuration != null && !string.IsNullOrEmpty(container.Configuration.Data))
            {
                _videoAnalyticsService = ZenjectContainer.Resolve<IVideoAnalyticsService>();

                // The milliseconds are cut to whole seconds, e.g. 90500 becomes 90. videoName
                // fills both of the first two arguments.
                _videoAnalyticsService.DispatchVideoStartAnalyticsEvent(videoName, videoName, videoUrl, (int)(videoTimeTotal / 1000));
            }
        }

        public void LogEndVideo(long videoTimeElapsed, long videoTimeTotal, string videoName)
        {
            _videoAnalyticsService?.DispatchVideoCompleteEvent();
        }

        public void LogSystemEventVideoPause(long videoTimeElapsed)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent("SystemEvent_VideoPause");

            // The pause time is stored so that the next unpause can report how long playback was
            // paused.
            _videoPauseInfo = new MutableTuple<AnalyticsEvent, DateTime>(analyticsEvent, DateTime.Now);

            analyticsEvent.AddField("video_time_elapsed", videoTimeElapsed);

            LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent);
        }

        public void LogSystemEventVideoUnPause(long videoTimeElapsed)
        {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent("SystemEvent_VideoUnpause");

            // Uses the tuple from the latest pause; if no pause was ever logged, it passes null.
            analyticsEvent.AddField("duration", GetDurationFromTuple(_videoPauseInfo));
            analyticsEvent.AddField("video_time_elapsed", videoTimeElapsed);

            LearningAnalyticsService.AddAnalyticsEvent(analyticsEvent);
        }

        public void LogSystemEventVideoSkip(long videoTimeElapsed)
        {
            // The elapsed milliseconds are cut to whole seconds, and the reason is the fixed skip
            // string.
            _videoAnalyticsService?.DispatchVideoCancelEvent((int)(videoTimeElapsed / 1000), _videoSkipCancelReason);
        }

        public void LogTap(Vector2 position, bool isInteractable, string objectName)
        {
            LearningAnalyticsService.LogTap(position, isInteractable, objectName);
        }
    }
}
