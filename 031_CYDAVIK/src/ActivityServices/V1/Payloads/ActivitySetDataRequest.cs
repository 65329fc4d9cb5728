/*
 * Carries an activity instance id plus a payload of any type T, the kind of object SetData in
 * ActivityService posts as its argument.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class ActivitySetDataRequest<T> : IActivitySetDataRequest<T>
    {
        public string ActivityInstanceId { get; set; }
        public T ActivityData { get; set; }

        public ActivitySetDataRequest(string instanceId, T activityData)
        {
            ActivityInstanceId = instanceId;
            ActivityData = activityData;
        }
    }
}
