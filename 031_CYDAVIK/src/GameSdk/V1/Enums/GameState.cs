/*
 * Lifecycle states of a game from launch through authorization and play to destruction.
 */
namespace CYDAVIK.GameSdk.V1.Enums
{
	public enum GameState
	{
		/// <summary>
		/// Undefined is the first member, value 0, so it is default(GameState).
		/// </summary>
		Undefined,
		Launching,
		AwaitingAuthorization,
		GameInProgress,
		GettingDestroyed,
		Destroyed
	}
}
