/*
 * Plain value struct holding a unit name, a sequence index, a uuid and a duration.
 */
namespace CYDAVIK.Mastery.Reading.LearningAnalytics
{
    public struct UnitStartFields
    {
        public string UnitName;
        public int UnitSequenceIndex;
        public string UnitUuid;
        public long Duration;
    }
}
