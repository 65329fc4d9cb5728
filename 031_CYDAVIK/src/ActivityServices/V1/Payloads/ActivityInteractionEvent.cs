/*
 * Wraps one logged interaction payload together with a type name and a timestamp.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class ActivityInteractionEvent<T> : IActivityInteractionEvent<T>
    {
        public string Type { get; set; }
        public T Payload { get; set; }
        public long Timestamp { get; set; }

        public ActivityInteractionEvent(T payload)
        {
            // This reads the payload's runtime type, so an interface-typed T still records the
            // concrete class name, and a null payload throws here. The constructor leaves
            // Timestamp at 0.
            Type = payload.GetType().FullName;
            Payload = payload;
        }
    }
}
