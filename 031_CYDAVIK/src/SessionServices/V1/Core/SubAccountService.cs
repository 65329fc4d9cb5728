/*
 * Runs sub-account operations (create, delete, log in, list, log out and fetch profile) as signed
 * POST calls through the API service. Each public method builds an ApiRequest with no profile key,
 * adds the caller's request object as its argument, signs it, and sends it. Results go to a
 * private handler and any exception goes straight to the returned promise. Cancelling the returned
 * promise forwards the request to cancel to the request chain. The login and logout handlers store
 * the server's token and raise StateChanged, and both operations drop the shared cached profile
 * promise.
 */
using CYDAVIK.ApiServices.V1.Core;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Events;
using CYDAVIK.SessionServices.V1.Interfaces;
using CYDAVIK.WebServices.V1.Core;
using System;

namespace CYDAVIK.SessionServices.V1.Core
{
    public class SubAccountService : ISubAccountService
    {
        /// <summary>
        /// Raised with SessionStarted after a successful login and SessionEnded after a logout. It
        /// fires after the new token is stored and before the caller's promise resolves.
        /// </summary>
        public event SubAccountStateChangedHandler StateChanged;

        /// <summary>
        /// Set only by a successful login, from the login request's UserUuid. Logout does not clear
        /// it.
        /// </summary>
        public string SubAccountId { get; private set; }

        private const string _tokenKey = "token";
        /// <summary>
        /// These are endpoint keys, passed as ApiRequest.EndpointKey, not paths.
        /// </summary>
        private const string _userLogoutEndpoint = "user_logout";
        private const string _userGetMyProfileEndpoint = "user_get_my_profile";
        private const string _userLoginSubAccountEndpoint = "user_login_subaccount";
        private const string _userDeleteSubAccountEndpoint = "user_delete_subaccount";
        private const string _userCreateSubAccountEndpoint = "user_create_subaccount";
        private const string _userEnumerateSubAccountsEndpoint = "user_enumerate_subaccounts";
        private const string _apiResponseNullExceptionDescription = "ApiResponse was null";

        private IApiService _apiService;
        private ISessionService _sessionService;
        private ITokenCache _tokenCache;
        private ILogService _logService;
        /// <summary>
        /// Cached profile fetch, pending or finished; null means the next GetProfile sends a new
        /// request.
        /// </summary>
        private IPromise<ISubAccountProfileResponse> _profilePromise;

        public SubAccountService(IApiService apiService, ISessionService sessionService, ITokenCache tokenCache, ILogService logService)
        {
            _apiService = apiService;
            _sessionService = sessionService;
            _tokenCache = tokenCache;
            _logService = logService;
        }



        public IPromise<ISubAccountCreateResponse> CreateSubAccount(ISubAccountCreateRequest request)
        {
            // The caller-facing promise, settled only by OnCreateSubAccount or by the Catch below.
            Promise<ISubAccountCreateResponse> returnPromise = new Promise<ISubAccountCreateResponse>();
            ApiRequest apiRequest = new ApiRequest(_userCreateSubAccountEndpoint, HttpMethod.POST);
            apiRequest.Arguments.Add(request);
            // Signing happens before Request is called, because the request is handed off to the
            // API service there.
            _sessionService.SignRequest(apiRequest);
            // Then passes returnPromise to the handler as its second argument, and Catch routes
            // any exception from the request chain to returnPromise.Fail.
            IPromise<IApiResponse<ISubAccountCreateResponse>> requestPromise = _apiService.Request<IApiResponse<ISubAccountCreateResponse>>(apiRequest)
                .Then(OnCreateSubAccount, returnPromise)
                .Catch(returnPromise.Fail);

            returnPromise.CancelRequested += (a, b) =>
            {
                requestPromise.RequestCancel();
            };
            return returnPromise;
        }

        private void OnCreateSubAccount(IApiResponse<ISubAccountCreateResponse> response, IPromise<ISubAccountCreateResponse> promise)
        {
            // A null response fails the promise with "ApiResponse was null" instead of resolving
            // with null.
            if (response != null)
            {
                promise.Resolve(response.Payload);
            }
            else
            {
                promise.Fail(new Exception(_apiResponseNullExceptionDescription));
            }
        }


        public IPromise DeleteSubAccount(ISubAccountDeleteRequest request)
        {


            // Non-generic promise: success resolves with no value.
            Promise returnPromise = new Promise();
            ApiRequest apiRequest = new ApiRequest(_userDeleteSubAccountEndpoint, HttpMethod.POST);
            apiRequest.Arguments.Add(request);
            _sessionService.SignRequest(apiRequest);
            IPromise<IApiResponse> requestPromise = _apiService.Request<IApiResponse>(apiRequest)
                .Then(OnDeleteSubAccount, returnPromise)
                .Catch(returnPromise.Fail);

            returnPromise.CancelRequested += (a, b) =>
            {
                requestPromise.RequestCancel();
            };
            return returnPromise;
        }

        private void OnDeleteSubAccount(IApiResponse response, IPromise promise)
        {
            // Resolves without reading the response, so the outcome depends only on whether the
            // request chain throws.
            promise.Resolve();
        }

        public IPromise<ISubAccountLoginResponse> LoginSubAccount(ISubAccountLoginRequest request)
        {
            // Cleared first so that a GetProfile after this login fetches the new sub-account's
            // profile, not a cached one.
            _profilePromise = null;
            Promise<ISubAccountLoginResponse> returnPromise = new Promise<ISubAccountLoginResponse>();
            ApiRequest apiRequest = new ApiRequest(_userLoginSubAccountEndpoint, HttpMethod.POST);
            apiRequest.Arguments.Add(request);
            _sessionService.SignRequest(apiRequest);
            IPromise<IApiResponse<ISubAccountLoginResponse>> requestPromise = _apiService.Request<IApiResponse<ISubAccountLoginResponse>>(apiRequest)
                .Then(OnLoginSubAccount, returnPromise, request.UserUuid)
                .Catch(returnPromise.Fail);
            returnPromise.CancelRequested += (a, b) =>
            {
                requestPromise.RequestCancel();
            };
            return returnPromise;
        }

        private void OnLoginSubAccount(IApiResponse<ISubAccountLoginResponse> apiResponse, IPromise<ISubAccountLoginResponse> promise, string id)
        {
            if (apiResponse != null)
            {
                // Order matters: the id and token are set before StateChanged and Resolve, so
                // handlers and continuations already see the new session.
                SubAccountId = id;
                // A missing token is logged as fatal, but the login is still treated as successful
                // and the event still fires.
                if (!string.IsNullOrEmpty(apiResponse.Token))
                {
                    _tokenCache.Store(new Token(apiResponse.Token));
                } else
                {
                    _logService.Fatal("SubAccountService.OnLoginSubAccount expected a token but api response did not supply one.");
                }
                StateChanged?.Invoke(this, new SubAccountStateChangedEventArgs(SubAccountStateChangedEventType.SessionStarted));
                promise.Resolve(apiResponse.Payload);
                
            } else
            {
                promise.Fail(new Exception(_apiResponseNullExceptionDescription));
            }
        }

        public IPromise<ISubAccountEnumeratePayload> EnumerateSubAccounts()
        {
            Promise<ISubAccountEnumeratePayload> returnPromise = new Promise<ISubAccountEnumeratePayload>();
            // Enumeration sends no arguments; the request carries only what SignRequest adds.
            ApiRequest apiRequest = new ApiRequest(_userEnumerateSubAccountsEndpoint, HttpMethod.POST);
            _sessionService.SignRequest(apiRequest);
            IPromise<IApiResponse<ISubAccountEnumeratePayload>> requestPromise = _apiService.Request<IApiResponse<ISubAccountEnumeratePayload>>(apiRequest)
                .Then(OnEnumerateSubAccounts, returnPromise)
                .Catch(returnPromise.Fail);

            returnPromise.CancelRequested += (a, b) =>
            {
                requestPromise.RequestCancel();
            };
            return returnPromise;
        }

        private void OnEnumerateSubAccounts(IApiResponse<ISubAccountEnumeratePayload> response, IPromise<ISubAccountEnumeratePayload> promise)
        {
            if (response != null)
            {
                promise.Resolve(response.Payload);
            }
            else
            {
                promise.Fail(new Exception(_apiResponseNullExceptionDescription));
            }
        }


        /// <summary>
        /// Convenience method for when a logout request is not required.
        /// </summary>
        public IPromise<ISubAccountLogoutResponse> Logout()
        {
            return Logout(null);
        }

        public IPromise<ISubAccountLogoutResponse> Logout(ISubAccountLogoutRequest request)
        {
            // Cleared at the start, so the cache is dropped even if the logout call later fails.
            _profilePromise = null;
            
            Promise<ISubAccountLogoutResponse> returnPromise = new Promise<ISubAccountLogoutResponse>();
            ApiRequest apiRequest = new ApiRequest(_userLogoutEndpoint, HttpMethod.POST);
            // With a null request, the logout is sent with an empty argument list.
            if (request != null)
            {
                apiRequest.Arguments.Add(request);
            }
            _sessionService.SignRequest(apiRequest);
            IPromise<IApiResponse<ISubAccountLogoutResponse>> requestPromise = _apiService.Request<IApiResponse<ISubAccountLogoutResponse>>(apiRequest)
                .Then(OnLogout, returnPromise)
                .Catch(returnPromise.Fail);
            returnPromise.CancelRequested += (a, b) =>
            {
                requestPromise.RequestCancel();
            };
            return returnPromise;
        }

        private void OnLogout(IApiResponse<ISubAccountLogoutResponse> response, IPromise<ISubAccountLogoutResponse> promise)
        {
            if (response != null)
            {
                // The logout reply is expected to carry a replacement token, which is stored the
                // same way as on login.
                if (!string.IsNullOrEmpty(response.Token))
                {
                    _tokenCache.Store(new Token(response.Token));
                }  else
                {
                    _logService.Fatal("SubAccountService.OnLogout expected a token but api response did not supply one.");
                }
                // SubAccountId keeps its old value after logout.
                StateChanged?.Invoke(this, new SubAccountStateChangedEventArgs(SubAccountStateChangedEventType.SessionEnded));
                promise.Resolve(response.Payload);
            } else
            {
                promise.Fail(new Exception(_apiResponseNullExceptionDescription));
            }
        }

        /// <summary>
        /// The profile of the logged-in sub-account, fetched once and shared until the next login
        /// or logout; a failed fetch is not kept.
        /// </summary>
        public IPromise<ISubAccountProfileResponse> GetProfile()
        {
            // Every caller gets the same promise while it is cached, whether pending or resolved.
            // A cancel request from any one caller cancels the fetch for all of them.
            if (_profilePromise != null)
            {
                return _profilePromise;
            }

            Promise<ISubAccountProfileResponse> returnPromise = new Promise<ISubAccountProfileResponse>();
            // Cached before the request is sent, so callers arriving during the fetch share it
            // instead of starting another.
            _profilePromise = returnPromise;
            ApiRequest apiRequest = new ApiRequest(_userGetMyProfileEndpoint, HttpMethod.POST);
            _sessionService.SignRequest(apiRequest);
            IPromise<IApiResponse<ISubAccountProfileResponse>> requestPromise = _apiService.Request<IApiResponse<ISubAccountProfileResponse>>(apiRequest)
                .Then(OnMyProfile, returnPromise)
                .Catch(exception =>
                {
                    // Clears the cache only if it still holds this promise. If a login, logout and
                    // newer GetProfile replaced it meanwhile, the newer fetch is kept.
                    if (_profilePromise == returnPromise)
                    {
                        _profilePromise = null;
                    }
                    returnPromise.Fail(exception);
                });
            returnPromise.CancelRequested += (a, b) =>
            {
                requestPromise.RequestCancel();
            };
            return returnPromise;
        }

        private void OnMyProfile(IApiResponse<ISubAccountProfileResponse> response, IPromise<ISubAccountProfileResponse> promise)
        {
            if (response != null)
            {
                promise.Resolve(response.Payload);
            }
            else
            {
                promise.Fail(new Exception(_apiResponseNullExceptionDescription));
            }
        }
    }
}
