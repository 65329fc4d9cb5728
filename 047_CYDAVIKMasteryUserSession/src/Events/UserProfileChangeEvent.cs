/*
 * Member-less event type, raised by UserSession after a profile is selected.
 */
using CYDAVIK.EventsFramework;

namespace CYDAVIK.MasteryUserSession.Events
{
	public class UserProfileChangeEvent : EventBase
	{
	}
}
