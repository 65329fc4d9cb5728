/*
 * Payload holding an array of favorite activity ids.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IFavoriteActivityListPayload
	{
		string[] ActivityIds { get; set; }
	}
}
