namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of IGameSound.Looped, carrying sound-looped arguments to listeners.
	/// </summary>
	public delegate void GameSoundLoopedHandler(object sender, GameSoundLoopedEventArgs e);
}
