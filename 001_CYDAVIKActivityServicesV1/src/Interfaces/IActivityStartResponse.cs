/*
 * Start result giving activity info, instance id and typed data; the generic form adds typed
 * content info.
 */
using CYDAVIK.DescriptiveDataServices.V1.Payloads;

namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivityStartResponse
	{
		IActivityInfo ActivityInfo { get; set; }
		string ActivityInstanceId { get; set; }

		T GetActivityData<T>();
	}

	public interface IActivityStartResponse<T> : IActivityStartResponse
	{
		T ActivityContentInfo { get; set; }
	}
}
