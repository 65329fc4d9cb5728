/*
 * Holds the addressable key string used to look up a timeline object.
 */
namespace CYDAVIK.TimelineImporter.Constants
{
    public static class TimelineAddressableKeys
    {
        public const string TimelineAddressableKey = "TimelineObject";
    }
}
