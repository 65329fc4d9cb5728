namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Listener signature for a ticket game ending, separate from the general GameEndedHandler.
	/// </summary>
	public delegate void TicketGameEndedHandler(object sender, TicketGameEndedEventArgs eventArgs);
}
