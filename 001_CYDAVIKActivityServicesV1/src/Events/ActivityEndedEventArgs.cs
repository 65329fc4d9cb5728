using System;
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Events
{
	/// <summary>Event fired after the backend answered an activity end (or cancel)</summary>
	public class ActivityEndedEventArgs : EventArgs
	{
		public IActivityEndRequest Request { get; private set; }
		public IActivityEndResponse Response { get; private set; }

		public ActivityEndedEventArgs(IActivityEndRequest request, IActivityEndResponse response)
		{
			Request = request;
			Response = response;
		}
	}
}
