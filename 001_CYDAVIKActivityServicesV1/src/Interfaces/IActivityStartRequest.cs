/*
 * Request that starts an activity identified only by its id.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivityStartRequest
	{
		string ActivityId { get; set; }
	}
}
