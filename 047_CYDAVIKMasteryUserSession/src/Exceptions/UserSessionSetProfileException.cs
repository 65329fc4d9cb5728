/*
 * Thrown by UserSession.SetProfile when no profile in the current Profiles list matches, or that
 * list is null.
 */
using System;

namespace CYDAVIK.MasteryUserSession.Exceptions
{
	public class UserSessionSetProfileException : Exception
	{
		private const string _message = "User Session: Invalid profileId, please check is part of the consumer profiles or the current selected classroom";

		public UserSessionSetProfileException() : base(string.Format(_message)) { }
	}
}
