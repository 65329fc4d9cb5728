/*
 * Records the start of a video within a unit. It keeps the video name and total length alongside
 * the unit details passed to the base event, storing both as given.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.Events
{
    public class VideoPlayerStartEvent : AnalyticsUnitEvent
    {
        private const string _triggerType = "UnitStart_Video";

        public long VideoTimeTotal { get; private set; }
        public string VideoName { get; private set; }

        public VideoPlayerStartEvent(string unitName, string unitUuid, int unitSequenceIndex, long videoTimeTotal, string videoName)
            : base(_triggerType, unitName, unitUuid, unitSequenceIndex)
        {
            VideoTimeTotal = videoTimeTotal;
            VideoName = videoName;
        }
    }
}
