/*
 * Reports an activity id and three version strings: game assets, shared assets and game code.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGameVersionProvider
	{
		string GetActivityId();

		string GetGameAssetsVersion();

		string GetSharedAssetsVersion();

		string GetGameCodeVersion();
	}
}
