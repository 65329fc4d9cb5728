namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of IGameTransitionService.GameStarted, using the same args type StartGame takes.
	/// </summary>
	public delegate void GameStartedHandler(object sender, GameStartedEventArgs eventArgs);
}
