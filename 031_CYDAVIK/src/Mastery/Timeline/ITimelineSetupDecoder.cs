using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    /// <summary>
    /// Interface to provide data references that should be used when setting up a timeline from a <see cref="TimelineSetupData"/>  object
    /// </summary>
    public interface ITimelineSetupDecoder
    {
        /// <summary>
        /// Get the reference object from the setup data
        /// </summary>
        /// <param name="lookupReference">lookup data key for GameObject in scene</param>
        Object GetObject(TimelineLookupReference lookupReference);

        /// <summary>
        /// Set the key of the timeline being decoded
        /// </summary>
        /// <param name="timelineKey">key of timeline setup data object</param>
        void SetTimelineKey(string timelineKey);
    }
}
