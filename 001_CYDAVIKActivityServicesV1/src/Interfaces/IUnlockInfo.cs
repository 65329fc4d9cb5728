/*
 * Read-only unlock entry with tag, text and image strings.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IUnlockInfo
	{
		string Tag { get; }
		string Text { get; }
		string Image { get; }
	}
}
