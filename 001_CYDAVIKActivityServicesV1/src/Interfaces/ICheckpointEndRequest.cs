/*
 * Request that ends a checkpoint for an activity instance id.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface ICheckpointEndRequest
	{
		string ActivityInstanceId { get; set; }
	}
}
