/*
 * Carries the data sent when an activity instance ends: the instance id, optional
 * activity-specific data as a string, and a log of interaction events. Neither constructor sets
 * the log, so it stays null until it is assigned.
 */
using System.Collections.Generic;
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class ActivityEndRequest : IActivityEndRequest
    {
        public string ActivityInstanceId { get; set; }
        public string ActivitySpecificData { get; set; }
        public List<IActivityInteractionEvent> ActivityInstanceLog { get; set; }

        public ActivityEndRequest(string instanceId)
        {
            ActivityInstanceId = instanceId;
        }

        public ActivityEndRequest(string instanceId, string activitySpecificData)
        {
            ActivityInstanceId = instanceId;
            ActivitySpecificData = activitySpecificData;
        }
    }
}
