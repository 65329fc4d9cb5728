using System;
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Events
{
	/// <summary>Event fired before an activity end (or cancel) request is sent</summary>
	public class ActivityEndRequestedEventArgs : EventArgs
	{
		public IActivityEndRequest Request { get; private set; }

		public ActivityEndRequestedEventArgs(IActivityEndRequest request)
		{
			Request = request;
		}
	}
}
