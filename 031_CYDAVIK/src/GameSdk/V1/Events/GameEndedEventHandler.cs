namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Tells how a game ended: completed, cancelled, or stopped by an exception.
	/// </summary>
	public enum GameEndType
	{
		Complete,
		Cancel,
		Exception,

		// Names the games use for a game played to its end (won or lost): the end code treats them as Complete.
		COMPLETE = Complete,
		Completed = Complete,
		Finished = Complete,
		Standard = Complete,
		LevelComplete = Complete,
		GameClosedSuccess = Complete,
		Success = Complete,
		Win = Complete,
		Defeat = Complete,

		// Names the games use for the player leaving early (their GameEnd(false) from the exit popup): the end code treats them as Cancel.
		Failure = Cancel,
		Fail = Cancel,
		Canceled = Cancel,
		Quit = Cancel,
		UserQuit = Cancel,
		Exit = Cancel
	}
	/// <summary>
	/// Raised when a game ends, with the end details in the event args.
	/// </summary>
	public delegate void GameEndedHandler(object sender, GameEndedEventArgs eventArgs);
}
