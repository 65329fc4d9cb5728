/*
 * Request that starts a checkpoint by activity id and checkpoint index.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface ICheckpointStartRequest
	{
		string ActivityId { get; set; }
		int CheckpointIndex { get; set; }
	}
}
