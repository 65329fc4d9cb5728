/*
 * Carries the result of a finished activity: the close type goes to the base feature-completion
 * arguments, and the activity instance id and end response are set once here, since their setters
 * are private.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.FeatureServices.V1.Events;

namespace CYDAVIK.Mastery.Reading.Activities
{
    public class ActivityCompletedEventArgs : FeatureCompletedEventArgs
    {
        public string ActivityInstanceId { get; private set; }
        public IActivityEndResponse ActivityEndPayload { get; private set; }

        public ActivityCompletedEventArgs(FeatureCloseType closeType, string activityInstanceId, IActivityEndResponse payload) : base(closeType) {
            ActivityInstanceId = activityInstanceId;
            ActivityEndPayload = payload;
        }
    }
}
