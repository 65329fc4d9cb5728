/*
 * The response to ending an activity: every reward and level field inherited from
 * ActivityRewardInfo, plus a nullable completion flag, related activity ids and user activity info
 * keyed by string.
 */
using System.Collections.Generic;
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class ActivityEndResponse : ActivityRewardInfo, IActivityEndResponse
    {
        public bool? Completed { get; set; }
        public string[] RelatedActivities { get; set; }
        public Dictionary<string, IUserActivityInfo> UserActivityInfo { get; set; }
    }
}
