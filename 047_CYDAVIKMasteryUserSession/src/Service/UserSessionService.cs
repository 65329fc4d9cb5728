/*
 * Holds the one current user session and forwards requests to the service client with the selected
 * profile's id attached. Setting a session injects it through the container, which gives it the
 * shared profile-change event, and then raises the session-change event. Requests fail with
 * UserSessionRequestException until a session with a selected profile exists.
 */
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.MasteryUserSession.Events;
using CYDAVIK.MasteryUserSession.Exceptions;
using CYDAVIK.MasteryUserSession.Interfaces;
using System.Collections.Generic;
using Zenject;

namespace CYDAVIK.MasteryUserSession.Service
{
	public class UserSessionService : IUserSessionService
	{
		private DiContainer _diContainer;
		private ServiceClient _serviceClient;

		private IUserSession _userSession;
		private UserSessionChangeEvent _userSessionChangeEvent;

		[Inject]
		public void InjectDependencies(DiContainer diContainer, ServiceClient serviceClient, 
			UserSessionChangeEvent userSessionChangeEvent)
		{
			_diContainer = diContainer;
			_serviceClient = serviceClient;
			_userSessionChangeEvent = userSessionChangeEvent;
		}

		public void SetUserSession(IUserSession userSession)
		{
			_userSession = userSession;
			// Injection comes before the event, so listeners reading the new session find its
			// profile-change event already wired.
			_diContainer.Inject(userSession);
			_userSessionChangeEvent.RaiseEvent();
		}

		public IUserSession GetUserSession()
		{
			return _userSession;
		}

		public async System.Threading.Tasks.Task<T> RequestWithProfile<T>(string resource, Dictionary<string, object> arguments = null, string profile = "default")
		{
			if (_userSession?.SelectedProfile == null)
			{
				throw new UserSessionRequestException();
			}
			
			// A null argument map becomes an empty one.
			Dictionary<string, object> args = arguments != null ? new Dictionary<string, object>(arguments) : new Dictionary<string, object>();
			
			// This key is set on a copy of the caller's dictionary;
			// an existing "profile_id" entry is replaced.
			args["profile_id"] = _userSession.SelectedProfile.Id;
			
			return await _serviceClient.Request<T>(resource, args, profile);
		}
	}
}
