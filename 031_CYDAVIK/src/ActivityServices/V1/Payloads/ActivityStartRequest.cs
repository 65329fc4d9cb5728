/*
 * Holds the activity id that StartActivity in ActivityService posts as the single argument of its
 * start request.
 */
using System;
using CYDAVIK.ActivityServices.V1.Interfaces;
using UnityEngine.Serialization;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    [Serializable]
    public class ActivityStartRequest : IActivityStartRequest
    {
        public string ActivityId { get; set; }

        public ActivityStartRequest (string activityId)
        {
            ActivityId = activityId;
        }
    }
}
