/*
 * Timestamped interaction log entries; the generic form adds a type string and typed payload.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivityInteractionEvent
	{
		long Timestamp { get; set; }
	}

	public interface IActivityInteractionEvent<T> : IActivityInteractionEvent
	{
		string Type { get; set; }
		T Payload { get; set; }
	}
}
