using CYDAVIK.Mastery.Reading.Audio;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    /// <summary>
    ///     <see cref="TimelineManagerService" />
    ///     <para />
    ///     Manager for creating and playing stored timelines. Provide setup data (enum key) and reference it with the same
    ///     enum key
    ///     Uses a scene <see cref="Transform" /> to set all spawned <see cref="TimelineObject" /> under for organization
    /// </summary>
    public interface ITimelineManager
    {
        /// <summary>
        ///     Sets the root transform for creation of timelines
        /// </summary>
        /// <param name="rootTransform">Root <see cref="Transform" /> that all timelines should be under</param>
        /// <param name="map"><see cref="TimelineMap" /> <see cref="ScriptableObject" /></param>
        void Setup(Transform rootTransform, TimelineMap map);

        /// <summary>
        ///     Create a timeline using the timeline string key
        /// </summary>
        /// <param name="timelineKey">key of timeline setup data object</param>
        /// <returns><see cref="TimelineObject" /> timeline object created</returns>
        ITimelineObjectPlayer CreateTimeline(string timelineKey, TimelineMetadata timelineMetadata = null,
            bool destroyOnComplete = true);

        /// <summary>
        ///     Create a timeline using the timeline enum key
        /// </summary>
        /// <param name="timelineEnumKey">key of timeline setup data object</param>
        /// <returns><see cref="TimelineObject" /> timeline object created</returns>
        ITimelineObjectPlayer CreateTimeline(object timelineEnumKey, TimelineMetadata timelineMetadata = null,
            bool destroyOnComplete = true);

        /// <summary>
        /// Play counterpart of CreateTimeline with a string key. The promise returns once the
        /// timeline completes, and with destroyOnComplete true the timeline object is destroyed
        /// afterwards.
        /// </summary>
        IPromise PlayTimeline(string timelineKey, TimelineMetadata timelineMetadata = null,
            bool destroyOnComplete = true);

        /// <summary>
        /// Same as the string overload, but the key is an enum value boxed as object, matching the
        /// enum keys the setup data is stored under.
        /// </summary>
        IPromise PlayTimeline(object timelineEnumKey, TimelineMetadata timelineMetadata = null,
            bool destroyOnComplete = true);

        /// <summary>
        /// Pauses all timelines this manager is playing. ResumeTimelines undoes the pause.
        /// </summary>
        void PauseTimelines();

        void ResumeTimelines();

        /// <summary>
        /// An index of -1 is the default and takes no specific instance of the timeline. A
        /// non-negative index selects one instance when several were created from the same key.
        /// </summary>
        void SkipTimelineToEnd(string timelineKey, int timelineIndex = -1);

        /// <summary>
        /// Enum-key form of SkipTimelineToEnd, with the same meaning for timelineIndex.
        /// </summary>
        void SkipTimelineToEnd(object timelineEnumKey, int timelineIndex = -1);
    }
}
