/*
 * Pairs an activity start request with the response the backend returned, so a handler sees both;
 * both are set once in the constructor and read-only outside.
 */
using System;
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Events
{
	/// <summary>Event fired after the backend answered an activity start</summary>
	public class ActivityStartedEventArgs : EventArgs
	{
		public IActivityStartRequest Request { get; private set; }
		public IActivityStartResponse Response { get; private set; }

		public ActivityStartedEventArgs(IActivityStartRequest request, IActivityStartResponse response)
		{
			Request = request;
			Response = response;
		}
	}
}
