namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of the IGame.TornDown event, taking GameTornDownEventArgs.
	/// </summary>
	public delegate void GameTearDownHandler(object sender, GameTornDownEventArgs e);
}
