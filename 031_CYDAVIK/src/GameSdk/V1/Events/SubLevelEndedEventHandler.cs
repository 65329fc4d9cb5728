namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Signature of ILevelService.SubLevelEnded, carrying sub-level-ended arguments to listeners.
	/// </summary>
	public delegate void SubLevelEndedHandler(object sender, SubLevelEndedEventArgs e);
}
