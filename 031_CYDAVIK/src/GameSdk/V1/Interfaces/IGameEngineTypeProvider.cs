/*
 * Supplies an activity id and the game engine type, both as strings.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGameEngineTypeProvider
	{
		string GetActivityId();

		string GetGameEngineType();
	}
}
