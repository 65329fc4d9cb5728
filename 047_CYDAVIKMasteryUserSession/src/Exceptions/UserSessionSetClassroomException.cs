/*
 * Thrown by UserSession.SetClassroom when no classroom matches the given id; the fixed message
 * names no id.
 */
using System;

namespace CYDAVIK.MasteryUserSession.Exceptions
{
	public class UserSessionSetClassroomException : Exception
	{
		private const string _message = "User Session: Invalid classroomIds, please check that session has classrooms and the id provided is one of them";

		public UserSessionSetClassroomException() : base(string.Format(_message)) { }
	}
}
