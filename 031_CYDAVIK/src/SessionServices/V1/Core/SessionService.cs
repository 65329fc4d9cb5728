/*
 * Wraps the API service's login, logout, session-resume and password-check endpoints in promises,
 * and keeps the token cache and UserUuid in step with the session. The request-sending methods
 * build an ApiRequest for a fixed endpoint name and add the caller's request object as an argument
 * when one is given. They chain the API promise to a private handler, which updates state and
 * settles an outer promise returned to the caller. Login and logout store the token the server
 * returns and set the cache's authentication flag, and StateChanged is raised when a session
 * starts or ends.
 */
using System;
using CYDAVIK.ApiServices.V1.Core;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Events;
using CYDAVIK.SessionServices.V1.Exceptions;
using CYDAVIK.SessionServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
	/// <summary>
	/// A session service implementation.
	/// </summary>
	public class SessionService : ISessionService
	{
		const string _userLoginEndpoint = "user_login";
		const string _userRegisterEndpoint = "user_create";
		const string _userLogoutEndpoint = "user_logout";
		const string _userValidatePasswordEndpoint = "user_validate_password";
		const string _userResumeSessionEndpoint = "user_resume_session";

		const string _tokenFieldKey = "token";

		const string _apiResponseNullExceptionDescription = "ApiResponse was null";

		readonly IApiService _apiService;
		readonly ITokenCache _tokenCache;
		readonly ISessionInfoService _sessionInfoService;
		readonly ILogService _logService;

		public event AccountStateChangedHandler StateChanged;

		/// <summary>
		/// Set from the login response payload and cleared to null when logout completes; resuming
		/// a session leaves it unchanged.
		/// </summary>
		public string UserUuid { get; set; }

		public bool ShouldLog { get; set; }
		public LogHandler Logger { get; set; }

		public SessionService(IApiService apiService, ITokenCache tokenCache, ISessionInfoService sessionInfoService, ILogService logService)
		{
			_apiService = apiService;
			_tokenCache = tokenCache;
			_sessionInfoService = sessionInfoService;
			_logService = logService;
		}

		/// <summary>
		/// Starts a new session for the specified account.
		/// </summary>
		/// <param name="request">The IAccountLoginRequest request object to send to the server.</param>
		/// <returns>IPromise</returns>
		public IPromise<IAccountLoginResponse> StartSession(IAccountLoginRequest request)
		{
			Promise<IAccountLoginResponse> promise = new Promise<IAccountLoginResponse>();

			IApiRequest apiRequest = new ApiRequest(_userLoginEndpoint);
			apiRequest.Arguments.Add(request);

			// The outer promise is passed to OnStartSession, which settles it; a failed API
			// request reaches the outer promise's Fail through Catch.
			var requestPromise = _apiService.Request<IApiResponse<IAccountLoginResponse>>(apiRequest)
				.Then(OnStartSession, promise)
				.Catch(promise.Fail);

			// Cancelling the returned promise only asks the chained API request to cancel; it does
			// not settle the returned promise here.
			promise.CancelRequested += (sender, e) => requestPromise.RequestCancel();
			
			return promise;
		}

		void OnStartSession(IApiResponse<IAccountLoginResponse> response, IPromise<IAccountLoginResponse> promise)
		{
			if (response != null)
			{
				if (!string.IsNullOrEmpty(response.Token))
				{
					_tokenCache.Store(new Token(response.Token));
				}
				else
				{
					// A missing token is only logged and the steps below still run, so whatever
					// token is already cached gets flagged as an authentication token.
					_logService.Fatal("SessionService.OnStartSession expected a token but api response did not supply one.");
				}
				
				_tokenCache.SetIsAuthenticationToken(true);
				UserUuid = response.Payload.UserUuid;
				// Raised after the token and UserUuid are set, so handlers can already read the
				// new session state.
				StateChanged?.Invoke(this, new AccountStateChangedEventArgs(AccountStateChangedEventType.SessionStarted));
				promise.Resolve(response.Payload);
			}
			else
			{
				promise.Fail(new Exception(_apiResponseNullExceptionDescription));
			}
		}

		/// <summary>
		/// Continues the previous session using the cached login token.
		/// </summary>
		/// <returns>IPromise.</returns>
		public IPromise ContinueSession()
		{
			// No server call is made: the result depends only on whether the token cache holds a
			// token, and the promise is settled before it is returned.
			var promise = new Promise ();

			if(_tokenCache.HasToken())
			{
				StateChanged?.Invoke(this, new AccountStateChangedEventArgs(AccountStateChangedEventType.SessionStarted));
				promise.Resolve ();
			}
			else
			{
				promise.Fail (new ContinueSessionException ("Cannot continue session, no token present!"));
			}

			return promise;
		}

		/// <summary>
		/// Ends the current session if there is one.
		/// </summary>
		/// <returns>IPromise.</returns>
		[Obsolete("EndSession() is obsolete. Use EndSession(IEndSessionRequest request)")]
		public IPromise EndSession()
		{
			return EndSession(null);
		}

		/// <summary>
		/// Ends the current session if there is one.
		/// </summary>
		/// <returns>IPromise.</returns>
		public IPromise EndSession(IEndSessionRequest request)
		{
			var promise = new Promise ();

			// SessionEnded is raised before the logout request is sent, so listeners are notified
			// even if the request later fails.
			StateChanged?.Invoke(this, new AccountStateChangedEventArgs(AccountStateChangedEventType.SessionEnded));

			var requestData = new ApiRequest(_userLogoutEndpoint);
			if (request != null)
			{
				requestData.Arguments.Add(request);
			}

			// OnEndSession runs before the returned promise resolves, so by the time callers see
			// it settle, UserUuid is cleared and the logout token is cached.
			_apiService.Request<IApiResponse>(requestData)
				.Then(OnEndSession)
				.Then(promise.Resolve)
				.Catch(promise.Fail);

			return promise;
		}

		void OnEndSession(IApiResponse apiResponse)
		{
			UserUuid = null;
			// The logout response's token replaces the cached one, and the flag is then cleared so
			// the cache no longer treats it as an authentication token.
			if (!string.IsNullOrEmpty(apiResponse.Token))
			{
				_tokenCache.Store(new Token(apiResponse.Token));
			}
			else
			{
				_logService.Fatal("SessionService.OnEndSession expected a token but api response did not supply one.");	
			}

			_tokenCache.SetIsAuthenticationToken(false);
		}

		/// <summary>
		/// Determines whether this instance can continue its last session.
		/// </summary>
		/// <returns><c>true</c> if this instance can continue session; otherwise, <c>false</c>.</returns>
		public bool CanContinueSession()
		{
			// Uses the same check as ContinueSession, so true here means a ContinueSession call
			// made now would resolve rather than fail.
			return _tokenCache.HasToken();
		}

		/// <summary>
		/// Sign the specified request.
		/// </summary>
		/// <param name="apiRequest">Api request.</param>
		[Obsolete("This is automated via SessionSignRequestMiddleware, no longer required to call manually.")]
		public void SignRequest(IApiRequest apiRequest)
		{
		}

		/// <summary>
		/// Resumes the session.
		/// </summary>
		/// <returns>IPromise.</returns>
		[Obsolete("ResumeSession() is obsolete. Use ResumeSession(IResumeSessionRequest request)")]
		public IPromise<IResumeSessionResponse> ResumeSession()
		{
			return ResumeSession(null);
		}

		/// <summary>
		/// Resumes the session.
		/// </summary>
		/// <returns>IPromise.</returns>
		public IPromise<IResumeSessionResponse> ResumeSession(IResumeSessionRequest request)
		{
			Promise<IResumeSessionResponse> promise = new Promise<IResumeSessionResponse>();

			IApiRequest apiRequest = new ApiRequest(_userResumeSessionEndpoint);
			if (request != null)
			{
				apiRequest.Arguments.Add(request);
			}

			var requestPromise = _apiService.Request<IApiResponse<IResumeSessionResponse>>(apiRequest)
				.Then(OnResumeSession, promise)
				.Catch(promise.Fail);

			promise.CancelRequested += (sender, e) => requestPromise.RequestCancel();
			
			return promise;
		}

		void OnResumeSession(IApiResponse<IResumeSessionResponse> response, IPromise<IResumeSessionResponse> promise)
		{
			if (response != null)
			{
				// On resume only the authentication flag changes: no token is stored, UserUuid is
				// left as it is and StateChanged is not raised.
				_tokenCache.SetIsAuthenticationToken(true);
				promise.Resolve(response.Payload);
			}
			else
			{
				promise.Fail(new Exception(_apiResponseNullExceptionDescription));
			}
		}

		public IPromise ValidatePassword(IAccountValidatePasswordRequest request)
		{
			Promise promise = new Promise();

			IApiRequest apiRequest = new ApiRequest(_userValidatePasswordEndpoint);
			apiRequest.Arguments.Add(request);

			var requestPromise = _apiService.Request<IApiResponse>(apiRequest)
				.Then(OnValidatePassword, promise)
				.Catch(promise.Fail);

			promise.CancelRequested += (sender, e) => requestPromise.RequestCancel();
			
			return promise;
		}

		void OnValidatePassword(IApiResponse response, IPromise promise)
		{
			// Any response that reaches this handler counts as a valid password; the promise fails
			// only when the API promise fails and Catch forwards that failure.
			promise.Resolve();
		}
	}
}
