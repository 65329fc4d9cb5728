/*
 * Event data naming a clicked activity by id, optionally with its full info payload.
 */
using System;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;

namespace CYDAVIK.ActivityServices.V1.Events
{
	/// <summary>Event fired when activity clicked</summary>
	public class ActivityClickedEventArgs : EventArgs
	{
		public string Id { get; set; }
		public IActivityInfo Payload { get; set; }

		/// <summary>
		/// Built from an id alone, Payload stays null.
		/// </summary>
		public ActivityClickedEventArgs(string activityId)
		{
			Id = activityId;
		}

		public ActivityClickedEventArgs(IActivityInfo payload)
		{
			Id = payload.Id;
			Payload = payload;
		}
	}
}
