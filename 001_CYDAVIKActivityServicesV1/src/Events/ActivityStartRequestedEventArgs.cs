using System;
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Events
{
	/// <summary>Event fired before an activity start request is sent</summary>
	public class ActivityStartRequestedEventArgs : EventArgs
	{
		public IActivityStartRequest Request { get; private set; }

		public ActivityStartRequestedEventArgs(IActivityStartRequest request)
		{
			Request = request;
		}
	}
}
