/*
 * Signature for subscribers notified with the sender and clicked-activity event data.
 */
namespace CYDAVIK.ActivityServices.V1.Events
{
	public delegate void ActivityClickedHandler(object sender, ActivityClickedEventArgs e);
}
