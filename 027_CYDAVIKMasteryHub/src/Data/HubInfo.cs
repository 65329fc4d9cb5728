/*
 * Aggregate of everything the hub request returns.
 */
using System.Collections.Generic;

namespace CYDAVIK.MasteryHub.Data
{
    public class HubInfo
    {
        public List<ActivityInfo> Activities { get; }
        public DailyMeterInfo DailyMeterInfo { get; }

        public HubEventsInfo HubEventsInfo { get; }

        public AdaptiveInfo AdaptiveInfo { get; }
        
        public HubInfo(IEnumerable<ActivityInfo> activities, DailyMeterInfo dailyMeterInfo, HubEventsInfo hubEventsInfo, AdaptiveInfo adaptiveInfo)
        {
            // Copies the sequence into a new list, so later changes to the caller's collection do
            // not affect Activities; a null argument throws ArgumentNullException.
            Activities = new List<ActivityInfo>(activities);
            DailyMeterInfo = dailyMeterInfo;
            HubEventsInfo = hubEventsInfo;
            AdaptiveInfo = adaptiveInfo;
        }
    }
}
