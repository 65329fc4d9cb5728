/*
 * Thrown by RequestWithProfile when there is no session or no selected profile; the message is
 * fixed.
 */
using System;

namespace CYDAVIK.MasteryUserSession.Exceptions
{
	public class UserSessionRequestException : Exception
	{
		private const string _message = "Attempted to do a User Session Service Client Request without a selected profile";

		public UserSessionRequestException() : base(string.Format(_message)) { }
	}
}
