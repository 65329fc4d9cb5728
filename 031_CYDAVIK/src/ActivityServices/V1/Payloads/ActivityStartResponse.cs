/*
 * Start reply data: activity info, the instance id and a dynamic per-activity object.
 * GetActivityData converts that object to a caller-chosen type, returning default(T) when it is
 * absent. The generic subclass adds a typed content field.
 */
using System;
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using CYDAVIK.JsonServices.V1.Interfaces;
using UnityEngine.Serialization;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    [Serializable]
    public class ActivityStartResponse : IActivityStartResponse
    {
        public IActivityInfo ActivityInfo { get; set; }
        public string ActivityInstanceId { get; set; }
        public IDynamicObject ActivitySpecificClientData { get; set; }

        public T GetActivityData<T>()
        {
            if (ActivitySpecificClientData != null)
            {
                return ActivitySpecificClientData.ToObject<T>();
            }
            return default(T);
        }
    }

    public class ActivityStartResponse<T> : ActivityStartResponse, IActivityStartResponse<T>
    {
        public T ActivityContentInfo { get; set; }
    }
}
