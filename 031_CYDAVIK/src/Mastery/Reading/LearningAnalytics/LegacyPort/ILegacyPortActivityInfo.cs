/*
 * Holds the four activity identifiers that LogStartActivity passes to the mastery analytics start
 * event.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics.LegacyPort
{
    public class ILegacyPortActivityInfo
    {
        public string Id { get; set; }
        public string Level { get; set; }
        public string NodeId { get; set; }
        public string ModuleId { get; set; }
    }    
}
