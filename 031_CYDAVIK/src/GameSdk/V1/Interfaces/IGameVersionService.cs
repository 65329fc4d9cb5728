/*
 * Looks up game asset, shared asset and game code versions by cid, each with an optional default
 * version that is null unless given.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGameVersionService
	{
		string GetGameAssetsVersion(string cid, string defaultVersion = null);

		string GetSharedAssetsVersion(string cid, string defaultVersion = null);

		string GetGameCodeVersion(string cid, string defaultVersion = null);
	}
}
