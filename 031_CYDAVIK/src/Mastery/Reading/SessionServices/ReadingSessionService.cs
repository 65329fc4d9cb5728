/*
 * Manages the user's session through login, continue, end and resume operations, each returning a
 * promise. Requests go out through SendLoginRequest, SendEndSessionRequest and SendResumeSession,
 * while OnStartSession and OnResumeSession check an API response, update the token cache and
 * settle the promise they are given. Each operation has a retry path that logs and reports the
 * failed attempt, waits for the retry helper's TimeOutDuration in a coroutine, then resends with
 * the same promise, so one caller promise covers every attempt. Session start and end are
 * announced through StateChanged.
 */
using System;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.ApiServices;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Core;
using CYDAVIK.SessionServices.V1.Events;
using CYDAVIK.SessionServices.V1.Exceptions;
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SessionServices
{
    public partial class ReadingSessionService : ISessionService
    {
        private const string _userLoginEndpoint = "member_login";
        private const string _userLogoutEndpoint = "member_logout";
        private const string _userResumeSessionEndpoint = "member_resume_session";

        [Inject] private readonly IApiService _apiService;
        [Inject] private readonly ITokenCache _tokenCache;
        [Inject] private readonly ILogService _logService;

        [Inject] private IReadingActivityService _activityService;
        [Inject] private ICoroutineService       _coroutineServices;
        [Inject] private IApiRetryRequestHelper  _apiRetryHelper;

        /// <summary>
        /// Shared by all three retry paths and reset to zero by EndSession and ResumeSession; the
        /// retry messages print it against the helper's MaxAttempts.
        /// </summary>
        private int _attempts;

        /// <summary>
        /// Returns at once; the promise is passed along to every resend, so the caller sees only
        /// the final outcome.
        /// </summary>
        public IPromise<IAccountLoginResponse> StartSession(IAccountLoginRequest requestArgs)
        {
            var accountLoggedIn = new Promise<IAccountLoginResponse>();

            SendLoginRequest(requestArgs, accountLoggedIn);

            return accountLoggedIn;
        }

        private void OnSendLoginFailRetry(Exception exception
          , IAccountLoginRequest requestArgs
          , IPromise<IAccountLoginResponse> hubRefreshedPromise)
        {
            // The message reads, for example, "Login attempt 2 out of 3 failed." followed by the
            // exception text, and is logged as fatal even though a retry follows.
            string errorMessage = $"Login attempt {_attempts} out of {_apiRetryHelper.MaxAttempts} failed.  Exception - {exception.Message}. Retrying.";
            _logService.Fatal(errorMessage);
            _activityService.ReportError(ErrorSeverity.ERROR, errorMessage);

            _coroutineServices.RunCoroutine(WaitOneSecondThenRetry(requestArgs, hubRefreshedPromise));
        }

        /// <summary>
        /// Waits for the retry helper's TimeOutDuration, then resends the login with the same
        /// promise, so the original caller is settled by the retry.
        /// </summary>
        private System.Collections.Generic.IEnumerator<float> WaitOneSecondThenRetry
        (
            IAccountLoginRequest requestArgs
          , IPromise<IAccountLoginResponse> hubRefreshedPromise
        )
        {
            yield return _coroutineServices.WaitForSeconds(_apiRetryHelper.TimeOutDuration);

            SendLoginRequest(requestArgs, hubRefreshedPromise);
        }

        private void OnStartSession
        (
            IApiResponse<IAccountLoginResponse> response
          , IPromise<IAccountLoginResponse> accountLoggedIn
        )
        {
            // A null response fails the promise with a CRITICAL report; no token is stored and no
            // state event is raised.
            if (response == null)
            {
                _logService.Fatal("Login: ApiResponse was null.");
                _activityService.ReportError(ErrorSeverity.CRITICAL, "Login: ApiResponse was null.");
                accountLoggedIn.Fail(new Exception("Login: ApiResponse was null."));
                return;
            }

            // An empty or null token fails the promise with a CRITICAL report and leaves the token
            // cache untouched.
            var token = response.Payload.Token;

            if (string.IsNullOrEmpty(token))
            {
                _logService.Fatal("SessionService.OnStartSession expected a token but api response did not supply one.");
                _activityService.ReportError(ErrorSeverity.CRITICAL, "SessionService.OnStartSession expected a token but api response did not supply one.");
                accountLoggedIn.Fail(new Exception("SessionService.OnStartSession expected a token but api response did not supply one."));
                return;
            }

            // The session is started before the promise resolves, so the token cache and
            // StateChanged subscribers are already updated when the caller's continuation runs.
            StartWithLoginToken(token);

            accountLoggedIn.Resolve(response.Payload);
        }

        public void StartWithLoginToken(string userToken)
        {
            _tokenCache.Store(new Token(userToken));
            _tokenCache.SetIsAuthenticationToken(true);

            UserUuid = Guid.NewGuid().ToString();

            StateChanged?.Invoke(this, new AccountStateChangedEventArgs(AccountStateChangedEventType.SessionStarted));
        }

        public IPromise ContinueSession()
        {
            // Continuing needs only a cached token: no request is sent, and SessionStarted is
            // raised as for a fresh login; without a token the promise fails with
            // ContinueSessionException.
            if (!_tokenCache.HasToken())
                return Promise.Failed(new ContinueSessionException("Cannot continue session, no token present!"));

            StateChanged?.Invoke(this, new AccountStateChangedEventArgs(AccountStateChangedEventType.SessionStarted));
            return Promise.Resolved();
        }

        [Obsolete("EndSession() is obsolete. Use EndSession(IEndSessionRequest request)")]
        public IPromise EndSession()
        {
            return EndSession(null);
        }

        public IPromise EndSession(IEndSessionRequest request)
        {
            var promise = new Promise();

            // SessionEnded is announced before the request is sent, so subscribers hear of it
            // whatever the request's outcome.
            StateChanged?.Invoke(this
              , new AccountStateChangedEventArgs(AccountStateChangedEventType.SessionEnded));

            _attempts = 0;

            SendEndSessionRequest(request, promise);
            return promise;
        }

        /// <summary>
        /// An overload of the login retry name that handles end-session failures; the parameter
        /// types tell it apart from the login version.
        /// </summary>
        private void OnSendLoginFailRetry(Exception exception
          , IEndSessionRequest requestArgs
          , IPromise endSessionPromise)
        {
            string errorMessage = $"End Session attempt {_attempts} out of {_apiRetryHelper.MaxAttempts} failed.  Exception - {exception.Message}. Retrying.";
            _logService.Fatal(errorMessage);
            _activityService.ReportError(ErrorSeverity.ERROR, errorMessage);

            _coroutineServices.RunCoroutine(WaitOneSecondThenRetryEndSession(requestArgs, endSessionPromise));
        }

        private System.Collections.Generic.IEnumerator<float> WaitOneSecondThenRetryEndSession
        (
            IEndSessionRequest requestArgs
          , IPromise endSessionPromise
        )
        {
            yield return _coroutineServices.WaitForSeconds(_apiRetryHelper.TimeOutDuration);

            SendEndSessionRequest(requestArgs, endSessionPromise);
        }


        /// <summary>
        /// Clears the user id, then stores the token the server returns; the flag set afterwards
        /// marks the cached token as no longer an authentication token, whether or not a new one
        /// arrived.
        /// </summary>
        private void OnEndSession(IApiResponse apiResponse)
        {
            UserUuid = null;

            if (!string.IsNullOrEmpty(apiResponse.Token))
                _tokenCache.Store(new Token(apiResponse.Token));
            else
            {
                string errorMessage = "SessionService.OnEndSession expected a token but api response did not supply one.";
                _logService.Fatal(errorMessage);
                _activityService.ReportError(ErrorSeverity.CRITICAL, errorMessage);
            }

            _tokenCache.SetIsAuthenticationToken(false);
        }

        public bool CanContinueSession()
        {
            return _tokenCache.HasToken();
        }

        [Obsolete("This is automated via SessionSignRequestMiddleware, no longer required to call manually.")]
        public void SignRequest(IApiRequest apiRequest)
        {
            //do nothing.
        }

        [Obsolete("ResumeSession() is obsolete. Use ResumeSession(IResumeSessionRequest request)")]
        public IPromise<IResumeSessionResponse> ResumeSession()
        {
            return ResumeSession(null);
        }

        /// <summary>
        /// Resets the shared attempt counter before the first resume attempt; the same promise
        /// travels through every resend.
        /// </summary>
        public IPromise<IResumeSessionResponse> ResumeSession(IResumeSessionRequest requestArgs)
        {
            var sessionResumed = new Promise<IResumeSessionResponse>();

            _attempts = 0;

            SendResumeSession(requestArgs, sessionResumed);

            return sessionResumed;
        }

        private void OnSendResumeSessionRetry(Exception exception
          , IResumeSessionRequest requestArgs
          , IPromise<IResumeSessionResponse> resumeSessionPromise)
        {
            string errorMessage = $"Resume Session attempt {_attempts} out of {_apiRetryHelper.MaxAttempts} failed.  Exception - {exception.Message}. Retrying.";
            _logService.Fatal(errorMessage);
            _activityService.ReportError(ErrorSeverity.ERROR, errorMessage);

            _coroutineServices.RunCoroutine(WaitOneSecondThenRetryResumeSession(requestArgs, resumeSessionPromise));
        }

        private System.Collections.Generic.IEnumerator<float> WaitOneSecondThenRetryResumeSession
        (
            IResumeSessionRequest requestArgs
          , IPromise<IResumeSessionResponse> endSessionPromise
        )
        {
            yield return _coroutineServices.WaitForSeconds(_apiRetryHelper.TimeOutDuration);

            SendResumeSession(requestArgs, endSessionPromise);
        }

        private void OnResumeSession(IApiResponse<IResumeSessionResponse> response
          , IPromise<IResumeSessionResponse> sessionResumedPromise)
        {
            if (response == null)
            {
                _logService.Fatal("SessionResume: ApiResponse was null.");
                _activityService.ReportError(ErrorSeverity.CRITICAL, "SessionResume: ApiResponse was null.");
                sessionResumedPromise.Fail(new Exception("SessionResume: ApiResponse was null."));
                return;
            }

            // Unlike login, resume stores no new token; it only marks the existing cached token as
            // an authentication token before resolving with the payload.
            _tokenCache.SetIsAuthenticationToken(true);

            sessionResumedPromise.Resolve(response.Payload);
        }

        public event AccountStateChangedHandler StateChanged;

        /// <summary>
        /// Set to a fresh Guid string by StartWithLoginToken and cleared by OnEndSession;
        /// ContinueSession leaves it unchanged.
        /// </summary>
        public string UserUuid { get; private set; }
        public bool   ShouldLog    { get; set; }

        public LogHandler Logger { get; set; }
    }
}
