/*
 * Contract for holding the current session and sending service requests tagged with its selected
 * profile; the profile string is forwarded unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CYDAVIK.MasteryUserSession.Interfaces
{
	public interface IUserSessionService
	{
		void SetUserSession(IUserSession userSession);

		IUserSession GetUserSession();
		
		Task<T> RequestWithProfile<T>(string resource, Dictionary<string, object> arguments = null, string profile = "default");
	}
}
