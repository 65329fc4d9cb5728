namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of ILevelService.LevelEnded, carrying level-ended arguments to listeners.
	/// </summary>
	public delegate void LevelEndedHandler(object sender, LevelEndedEventArgs e);
}
