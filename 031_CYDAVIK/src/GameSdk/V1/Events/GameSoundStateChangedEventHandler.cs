namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of IGameSound.StateChanged, carrying the sound's state-change arguments.
	/// </summary>
	public delegate void GameSoundStateChangedEventHandler(object sender, GameSoundStateChangedEventArgs e);
}
