namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of IGameSound.Completed, carrying sound-completed arguments to listeners.
	/// </summary>
	public delegate void GameSoundCompletedHandler(object sender, GameSoundCompletedEventArgs e);
}
