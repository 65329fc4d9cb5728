/*
 * Member-less event type, raised by UserSessionService each time a session is set.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.MasteryUserSession.Events
{
	public class UserSessionChangeEvent : EventBase
	{
	}
}
