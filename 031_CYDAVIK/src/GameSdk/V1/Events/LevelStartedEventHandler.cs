namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of ILevelService.LevelStarted, carrying level-started arguments to listeners.
	/// </summary>
	public delegate void LevelStartedHandler(object sender, LevelStartedEventArgs e);
}
