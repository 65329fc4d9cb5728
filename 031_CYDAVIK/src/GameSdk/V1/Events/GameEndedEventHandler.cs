namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Tells how a game ended: completed, cancelled, or stopped by an exception.
	/// </summary>
	public enum GameEndType
	{
		Complete,
		Cancel,
		Exception
	}
	/// <summary>
	/// Raised when a game ends, with the end details in the event args.
	/// </summary>
	public delegate void GameEndedHandler(object sender, GameEndedEventArgs eventArgs);
}
