using CYDAVIK.Mastery.Reading.Audio;
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    /// <summary>
    /// Timeline factory for creating new timelines on construction
    /// </summary>
    public interface ITimelineCreatorFactory
    {
        /// <summary>
        /// Create new timeline object (prefab of timeline object) with all data and references relayed into created timeline  
        /// </summary>
        /// <param name="data">timeline setup data, holds data to be parsed with decoder parsing mechanism</param>
        /// <param name="spawnPath"><see cref="UnityEngine.Transform"/> with spawn location of timeline</param>
        /// <param name="timelineSetupDecoder"><see cref="ITimelineSetupDecoder"/> data decoder to pull out information like what <see cref="UnityEngine.GameObject"/> to show on what track and what <see cref="UnityEngine.AudioClip"/> to play</param>
        /// <param name="timelineMetadata">Timeline references for replacing during runtime</param>
        /// <param name="disposeOnComplete">Destroy Timeline after playing</param>
        /// <returns>new timeline player</returns>
        ITimelineObjectPlayer Create(TimelineSetupData data, Transform spawnPath,
            ITimelineSetupDecoder timelineSetupDecoder, TimelineMetadata timelineMetadata, bool disposeOnComplete);
    }
}
