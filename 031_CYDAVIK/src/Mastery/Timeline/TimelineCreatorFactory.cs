/*
 * Factory that builds a new TimelineObjectPlayer on each call; building one spawns a GameObject
 * with a PlayableDirector under spawnPath and binds its tracks at once.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Timeline
{
    ///<inheritdoc cref="ITimelineCreatorFactory"/>
    public class TimelineCreatorFactory : ITimelineCreatorFactory
    {
        ///<inheritdoc cref="ITimelineCreatorFactory.Create(TimelineSetupData, Transform, ITimelineSetupDecoder, TimelineMetadata, bool)"/>
        public ITimelineObjectPlayer Create(TimelineSetupData data, Transform spawnPath, ITimelineSetupDecoder timelineSetupDecoder, TimelineMetadata timelineMetadata, bool disposeOnComplete)
        {
            return new TimelineObjectPlayer(data, spawnPath, timelineSetupDecoder, timelineMetadata, disposeOnComplete);
        }
    }
}
