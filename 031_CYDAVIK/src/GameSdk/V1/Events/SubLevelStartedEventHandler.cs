namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of ILevelService.SubLevelStarted, carrying sub-level-started arguments to
	/// listeners.
	/// </summary>
	public delegate void SubLevelStartedHandler(object sender, SubLevelStartedEventArgs e);
}
