namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of IGameTransitionService.StateChanged, carrying game state change arguments.
	/// </summary>
	public delegate void GameStateChangedHandler(object sender, GameStateChangedEventArgs eventArgs);
}
