/*
 * Exposes one integer API error code, named ActivityIncomplete.
 */
namespace CYDAVIK.Mastery.Reading.ApiServices
{
	public interface IApiErrorCodes
	{
		int ActivityIncomplete { get; }
	}
}
