/*
 * Signature for subscribers notified when a card's favorite status changes.
 */
namespace CYDAVIK.ActivityServices.V1.Events
{
	public delegate void ActivitySetFavoriteHandler(object sender, ActivitySetFavoriteEventArgs e);
}
