/*
 * Sends the session's login, end-session, resume and password-validation calls through the API
 * service, each as a POST ApiRequest whose outcome settles a promise the caller owns. The first
 * three call CanRetry before sending and, on failure, pass the same arguments and promise to a
 * retry handler or fail the promise. _attempts is one counter shared by those three, so their
 * attempts add up together. All four forward a cancel request on the caller's promise to the
 * pending request.
 */
using System;
using CYDAVIK.ApiServices.V1.Core;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Interfaces;
using CYDAVIK.WebServices.V1.Core;

namespace CYDAVIK.Mastery.Reading.SessionServices
{
    /// <summary>
    /// The server calls. Each send counts an attempt; while retries are enabled and the count is
    /// within MaxAttempts a failure goes to the retry handler, otherwise it fails the promise.
    /// </summary>
    public partial class ReadingSessionService
    {
        private const string _userValidatePasswordEndpoint = "member_validate_password";

        /// <summary>
        /// The counter is raised before the check, so it includes the send about to happen. For
        /// example, from a count of 0 with MaxAttempts 3, the first three sends return true and the
        /// fourth returns false. When Enabled is false this returns false but still counts the
        /// attempt.
        /// </summary>
        private bool CanRetry()
        {
            _attempts += 1;
            return _attempts <= _apiRetryHelper.MaxAttempts && _apiRetryHelper.Enabled;
        }

        private void SendLoginRequest(IAccountLoginRequest requestArgs, IPromise<IAccountLoginResponse> accountLoggedIn)
        {
            var apiRequest = new ApiRequest(_userLoginEndpoint, HttpMethod.POST);
            apiRequest.Arguments.Add(requestArgs);
            // Decided before sending, so the Catch branch uses the count as it stood for this
            // send, not as later sends change it.
            var canRetry = CanRetry();

            var requestPromise = _apiService.Request<IApiResponse<IAccountLoginResponse>>(apiRequest)
                .Then(response => OnStartSession(response, accountLoggedIn))
                .Catch(exception =>
                {
                    if (canRetry)
                        OnSendLoginFailRetry(exception, requestArgs, accountLoggedIn);
                    else
                        accountLoggedIn.Fail(exception);
                });

            // Cancelling the caller's promise cancels the request; on success OnStartSession is
            // given that promise to settle.
            accountLoggedIn.CancelRequested += (sender, args) => requestPromise.RequestCancel();
        }

        private void SendEndSessionRequest(IEndSessionRequest requestArgs, IPromise endSessionPromise)
        {
            var apiRequest = new ApiRequest(_userLogoutEndpoint, HttpMethod.POST);
            // Null arguments are allowed here; the request then goes out with no arguments.
            if (requestArgs != null)
            {
                apiRequest.Arguments.Add(requestArgs);
            }
            var canRetry = CanRetry();

            var requestPromise = _apiService.Request<IApiResponse>(apiRequest)
                .Then(response =>
                {
                    // The response is handled first, and only then is the caller's promise
                    // resolved.
                    OnEndSession(response);
                    endSessionPromise.Resolve();
                })
                .Catch(exception =>
                {
                    if (canRetry)
                        OnSendLoginFailRetry(exception, requestArgs, endSessionPromise);
                    else
                        endSessionPromise.Fail(exception);
                });

            endSessionPromise.CancelRequested += (sender, args) => requestPromise.RequestCancel();
        }

        private void SendResumeSession(IResumeSessionRequest requestArgs, IPromise<IResumeSessionResponse> sessionResumed)
        {
            var apiRequest = new ApiRequest(_userResumeSessionEndpoint, HttpMethod.POST);
            if (requestArgs != null)
            {
                apiRequest.Arguments.Add(requestArgs);
            }
            var canRetry = CanRetry();

            var requestPromise = _apiService.Request<IApiResponse<IResumeSessionResponse>>(apiRequest)
                .Then(response => OnResumeSession(response, sessionResumed))
                .Catch(exception =>
                {
                    // Failures here go to the resume retry handler with the same arguments and
                    // promise.
                    if (canRetry)
                        OnSendResumeSessionRetry(exception, requestArgs, sessionResumed);
                    else
                        sessionResumed.Fail(exception);
                });

            sessionResumed.CancelRequested += (sender, args) => requestPromise.RequestCancel();
        }

        /// <summary>
        /// Resolves when the server accepts the password; a refused one fails the promise. Not
        /// retried.
        /// </summary>
        public IPromise ValidatePassword(IAccountValidatePasswordRequest request)
        {
            var apiRequest = new ApiRequest(_userValidatePasswordEndpoint, HttpMethod.POST);
            apiRequest.Arguments.Add(request);

            // ValidatePassword skips CanRetry, so it neither uses nor changes the shared attempt
            // count. The caller gets this separate promise, which settles from the request's
            // outcome.
            var promise = new Promise();
            var requestPromise = _apiService.Request<IApiResponse>(apiRequest)
                .Then(response => promise.Resolve())
                .Catch(promise.Fail);

            promise.CancelRequested += (sender, args) => requestPromise.RequestCancel();
            return promise;
        }
    }
}
