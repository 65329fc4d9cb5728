/*
 * Holds the activity id and checkpoint index that StartCheckpoint in ActivityService posts as the
 * single argument of its request.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class CheckpointStartRequest : ICheckpointStartRequest
    {
        public string ActivityId { get; set; }
        public int CheckpointIndex { get; set; }

        public CheckpointStartRequest(string activityId, int checkpointIndex)
        {
            ActivityId = activityId;
            CheckpointIndex = checkpointIndex;
        }
    }
}
