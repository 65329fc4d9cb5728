using CYDAVIK.DescriptiveDataServices.V1.Payloads;

namespace CYDAVIK.ActivityServices.V1.Events
{
	/// <summary>Event fired when a card's favorite status has changed</summary>
	public class ActivitySetFavoriteEventArgs : System.EventArgs
	{
		public string Id;
		public IActivityInfo Payload;
		public bool IsFavorite;

		/// <summary>
		/// Id is taken from the payload, so the payload must not be null.
		/// </summary>
		public ActivitySetFavoriteEventArgs(IActivityInfo payload, bool isFavorite)
		{
			Id = payload.Id;
			Payload = payload;
			IsFavorite = isFavorite;
		}
	}
}
