/*
 * Request pairing an activity instance id with typed data to store.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivitySetDataRequest<T>
	{
		string ActivityInstanceId { get; set; }
		T ActivityData { get; set; }
	}
}
