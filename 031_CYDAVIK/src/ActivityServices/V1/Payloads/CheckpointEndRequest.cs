/*
 * Holds the activity instance id that EndCheckpoint in ActivityService posts as its request
 * argument.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class CheckpointEndRequest : ICheckpointEndRequest
    {
        public string ActivityInstanceId { get; set; }

        public CheckpointEndRequest(string instanceId)
        {
            ActivityInstanceId = instanceId;
        }
    }
}
