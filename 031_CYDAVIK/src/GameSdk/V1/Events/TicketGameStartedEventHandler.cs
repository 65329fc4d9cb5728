namespace CYDAVIK.GameSdk.V1.Events
{
	/// <summary>
	/// Listener signature for a ticket game starting, separate from the general GameStartedHandler.
	/// </summary>
	public delegate void TicketGameStartedHandler(object sender, TicketGameStartedEventArgs eventArgs);
}
