/*
 * Records the end of a video within a unit. Besides the unit details passed to the base event, it
 * keeps the video's name, total length, time elapsed and a duration. All are stored exactly as the
 * caller gives them, with no unit conversion here.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class VideoPlayerEndEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitEnd_Video";

        public long Duration { get; private set; }
        public long VideoTimeElapsed { get; private set; }
        public long VideoTimeTotal { get; private set; }
        public string VideoName { get; private set; }

        public VideoPlayerEndEvent(string unitName, string unitUuid, int unitSequenceIndex, 
            long duration, long videoTimeElapsed, long videoTimeTotal, string videoName) 
            : base(_triggerType, unitName, unitUuid, unitSequenceIndex)
        {
            VideoName = videoName;
            VideoTimeTotal = videoTimeTotal;
            VideoTimeElapsed = videoTimeElapsed;
            Duration = duration;
        }
    }
}
