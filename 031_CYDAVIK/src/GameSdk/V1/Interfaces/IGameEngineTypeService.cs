/*
 * Looks up the game engine type string for a given cid.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGameEngineTypeService
	{
		string GetGameEngineType(string cid);
	}
}
