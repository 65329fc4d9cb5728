/*
 * Sends API requests through an IWebService, using named profiles that map a key to an API path on
 * one host. PrepareRequest fills in the default profile key, serialized arguments, default fields
 * and headers, then runs the request middleware. The URI comes from the profile and the
 * UriProvider, the request is sent, response middleware runs, and a typed response resolves or
 * fails the promise. ResourceEnumerate and ResourceCoalesce also initialize profiles from the
 * reply and, for the default profile, record the server clock offset. SetHost and profile loading
 * must come first, because URI building and profile lookup depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.ApiServices.V1.Exceptions;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.ApiServices.V1.Payloads.MobileConfig;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.WebServices.Interfaces.V1.Exceptions;
using CYDAVIK.WebServices.V1.Core;
using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Core
{
    public sealed class ApiService : IApiService
    {
        /// <summary>
        /// These messages go into the exceptions and log lines raised when a response or its parsed
        /// body is null.
        /// </summary>
        private const string _apiResponseNullExceptionDescription = "ApiResponse was null.";
        private const string _webResponseNullExceptionDescription = "WebResponse was null.";
        private const string _webResponseNullParseFailedDescription = "Could not import parse payload => WebResponse was null";
        private const string _webResponseNullLoadFailedDescription = "Failed to load resource enumerate => WebResponse was null.";
        
        /// <summary>
        /// ImportProfiles keeps keys unique by skipping duplicates, so a lookup by key finds at
        /// most one profile.
        /// </summary>
        private List<IApiProfile> _profiles;
        private readonly IWebService _webService;
        private readonly IWebRequestFactory _webRequestFactory;
        private readonly IJsonService _jsonService;
        private readonly IApiServiceConfigProvider _apiServiceConfig;
        private readonly ILogService _logService;
        private readonly IUriProvider _uriProvider;
        
        public Uri Host { get; private set; }
        public IResourceEnumerateArgs ResourceEnumerateArgs { get; set; }
        public string Platform { get; set; }

        private readonly Dictionary<string, Action> _resourceEnumerateCallbacks = new Dictionary<string, Action>();
        
        /// <summary>
        /// Maps a full request URI string to the profile key that sent it. The enumerate handler
        /// only gets the response, so it recovers the profile from response.Uri through this map.
        /// If two calls build the same URI, the later call's key wins.
        /// </summary>
        private Dictionary<string, string> _uriToApiProfile = new Dictionary<string, string>();
        private Dictionary<string, string> _defaultHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> _defaultFields = new Dictionary<string, string>();
        /// <summary>
        /// Looked up by CancelRequest by request id.
        /// </summary>
        private Dictionary<int, IPromise<IWebResponse>> _requests = new Dictionary<int, IPromise<IWebResponse>>();

        /// <summary>
        /// Middleware runs in registration order: request middleware in PrepareRequest, response
        /// middleware after each web response arrives.
        /// </summary>
        private List<IApiRequestMiddleware> _requestMiddleware = new List<IApiRequestMiddleware>();
        private List<IApiResponseMiddleware> _responseMiddleware = new List<IApiResponseMiddleware>();

        public ApiService(IWebService webService, IWebRequestFactory webRequestFactory, IJsonService jsonService, IApiServiceConfigProvider apiServiceConfigProvider, ILogService logService, IUriProvider uriProvider)
        {
            _webService = webService;
            _webRequestFactory = webRequestFactory;
            _jsonService = jsonService;
            _apiServiceConfig = apiServiceConfigProvider;
            _logService = logService;
            _uriProvider = uriProvider;
            
            _profiles = new List<IApiProfile>();

            // This is the initial value until a caller sets Platform.
            Platform = "default_platform";
        }

        /// <summary>
        /// Every error goes out at Fatal level, and nothing is logged when no log service was
        /// given.
        /// </summary>
        private void LogError(string message)
        {
            _logService?.Fatal(message);
        }

        /// <summary>
        /// A linear scan that returns the first profile whose key matches. On a miss it logs a
        /// fatal message and returns null, so callers that must not fail quietly check HasProfile
        /// first.
        /// </summary>
        public IApiProfile GetProfile(string profileKey)
        {
            foreach (var profile in _profiles)
            {
                if (profile.Key == profileKey)
                {
                    return profile;
                }
            }
            
            LogError("ApiService: Cannot find ApiProfile for key: " + profileKey);
            
            return null;
        }

        /// <summary>
        /// Unlike GetProfile, this performs the same match without logging, which is why
        /// ImportProfiles calls it before adding.
        /// </summary>
        public bool HasProfile(string profileKey)
        {
            return _profiles.Any((profile) =>
            {
                return profile.Key == profileKey;
            });
        }

        /// <summary>
        /// This is the server reference time minus the local time, in seconds, set only from the
        /// default profile's enumerate or coalesce reply. Until then it stays 0, and
        /// server-adjusted time equals local time.
        /// </summary>
        long _timestampDifference;
        long _serverTimestamp;

        /// <summary>
        /// Parses the JSON into a MobileConfigPayload; if parsing yields null, it only logs, and no
        /// profile is added.
        /// </summary>
        public void LoadProfiles(string profilesJson)
        {
            MobileConfigPayload mobileConfigPayload  = _jsonService.Deserialize<MobileConfigPayload>(profilesJson);

            if (mobileConfigPayload != null)
            {
                ImportProfiles(mobileConfigPayload);
            }
            else
            {
                LogError("ApiService: Could not import parse local payload");
            }
        }

        /// <summary>
        /// The same import as LoadProfiles, but from a web response; a null response and an
        /// unparsable body are logged separately, the second with the status code and body text.
        /// </summary>
        private void OnLoadProfiles(IWebResponse response)
        {
            if (response != null)
            {
                MobileConfigPayload mobileConfigPayload = response.As<MobileConfigPayload>();

                if (mobileConfigPayload != null)
                {
                    ImportProfiles(mobileConfigPayload);
                }
                else
                {
                    LogError($"ApiService: Could not import parse payload => {response.StatusCode}, {response.GetText()}");
                }
            }
            else
            {
                LogError(_webResponseNullParseFailedDescription);
            }
        }

        /// <summary>
        /// Adds one profile per endpoint. An endpoint whose key is already loaded is skipped with a
        /// warning, so the first definition stays. Profiles are never replaced here, so reloading
        /// new targets for existing keys needs ClearProfiles first.
        /// </summary>
        private void ImportProfiles(MobileConfigPayload mobileConfigPayload)
        {
            if (mobileConfigPayload != null)
            {
                foreach (var endpoint in mobileConfigPayload.Endpoints)
                {
                    if (!HasProfile(endpoint.Key))
                    {
                        _profiles.Add(new ApiProfile(endpoint.Key, endpoint.Target));
                    }
                    else
                    {
                        var existedProfile = GetProfile(endpoint.Key);
                        _logService.Warn("ApiService: Loading profile failed, profile with key " + existedProfile.Key + " already loaded: " + existedProfile.ApiPath);
                    }
                }
            }
            else
            {
                LogError("ApiService: Could not import profiles payload");
            }
        }

        /// <summary>
        /// The UriProvider must be set up before any GetFullUri call, because it builds every
        /// request URI from this host.
        /// </summary>
        public void SetHost(Uri hostPath)
        {
            _uriProvider.Setup(hostPath);
            Host = hostPath;
        }

        public void ClearProfiles()
        {
            _profiles.Clear();
        }

        /// <summary>
        /// A default header replaces a header of the same name already on the request. For example,
        /// a request carrying a header with value "a" leaves with the default value "b".
        /// </summary>
        private void ApplyDefaultHeaders(IApiRequest request)
        {
            foreach (var pair in _defaultHeaders)
            {
                if (!request.Headers.ContainsKey(pair.Key))
                {
                    request.Headers.Add(pair.Key, pair.Value);
                }
                else
                {
                    request.Headers[pair.Key] = pair.Value;
                }
            }
        }

        private void SetGlobalHeader(string key, string value)
        {
            if (!_defaultHeaders.ContainsKey(key))
            {
                _defaultHeaders.Add(key, value);
            }
            else
            {
                _defaultHeaders[key] = value;
            }
        }

        /// <summary>
        /// Delegates to the UriProvider, which keeps the host and replaces only the path.
        /// </summary>
        public Uri GetFullUri(string endpointPath)
        {
            return _uriProvider.GetFullUri(endpointPath);
        }

        /// <summary>
        /// Enumerate asks the server for a profile's resources and initializes that profile with
        /// the reply. A null profileKey falls back to the configured default. The path is the
        /// profile's ApiPath followed by the enumerate path; for example, ApiPath "/api" gives
        /// "/api/Resource/Enumerate/init" on the host.
        /// </summary>
        public IPromise<IApiResponse<T>> ResourceEnumerate<T>(string profileKey = null, IResourceEnumerateArgs resourceEnumerateArgs = null) where T : IResourceEnumeratePayload
        {
            profileKey = profileKey ?? _apiServiceConfig.DefaultProfileKey;
            
            var responsePromise = new Promises.V1.Core.Promise<IApiResponse<T>>();
            
            var request = new ApiRequest(profileKey, _apiServiceConfig.ResourceEnumerate, HttpMethod.POST);

            if (resourceEnumerateArgs != null)
            {
                request.Arguments.Add(resourceEnumerateArgs);
            }

            // The URI is assigned after PrepareRequest, so it replaces any URI a request
            // middleware set.
            PrepareRequest(request);

            IApiProfile apiProfile = GetProfile(request.ApiProfileKey);
            request.Uri = GetFullUri(apiProfile.ApiPath + _apiServiceConfig.ResourceEnumerate);
            
            // This records which profile owns this URI, so OnResourcEnumerate can find it again
            // from the response.
            string uriKey = request.Uri.ToString();

            if (!_uriToApiProfile.ContainsKey(uriKey))
            {
                _uriToApiProfile.Add(uriKey, profileKey);
            }
            else
            {
                _uriToApiProfile[uriKey] = profileKey;
            }

            // The chain sends the request, runs the response middleware, then passes the response
            // and responsePromise to the handler; any failure along the way goes to
            // responsePromise.Fail.
            var requestPromise = _webService.Request(request)
                .Then(ExecuteResponseMiddleware)
                .Then<Promises.V1.Core.Promise<IApiResponse<T>>>(OnResourcEnumerate, responsePromise)
                .Catch(responsePromise.Fail);

            // Cancelling the returned promise forwards the request to the underlying web request.
            responsePromise.CancelRequested += (sender, eventArgs) =>
            {
                requestPromise.RequestCancel();
            };
            
            return responsePromise ;
        }
        
        /// <summary>
        /// Non-generic form that reads the payload only as the base interface.
        /// </summary>
        public IPromise<IApiResponse<IResourceEnumeratePayload>> ResourceEnumerate(string profileKey = null, IResourceEnumerateArgs resourceEnumerateArgs = null)
        {
            return ResourceEnumerate<IResourceEnumeratePayload>(profileKey, resourceEnumerateArgs);
        }

        /// <summary>
        /// Resolves the profile through the URI map; response.Uri must match the string stored when
        /// the request was built, or the dictionary indexer throws.
        /// </summary>
        private void OnResourcEnumerate<T>(IWebResponse response, IPromise<IApiResponse<T>> promise) where T : IResourceEnumeratePayload
        {
            if (response != null)
            {
                string uriKey = response.Uri.ToString();
                string profileKey = _uriToApiProfile[uriKey];
                
                IApiProfile apiProfile = GetProfile(profileKey);

                IApiResponse<T> apiResponse = null;

                try
                {
                    // A deserialization error becomes a failed promise carrying the original
                    // exception, not a thrown one.
                    apiResponse = response.As<IApiResponse<T>>();
                }
                catch (Exception e)
                {
                    promise.Fail(new ApiUnexpectedResponseException(response, "Failed to Deserialize", e));

                    return;
                }

                // A missing body or payload fails with the null-response message. Here only the
                // body's Success flag decides between resolving and ApiRequestFailedException.
                if (apiResponse != null && apiResponse.Payload != null)
                {
                    if (apiResponse.Success)
                    {
                        apiProfile.Initialize(apiResponse.Payload);

                        // Only the default profile sets the clock. For example, a reference time
                        // of 1000 against local 990 stores a difference of 10 and a server
                        // timestamp of 1000.
                        if (profileKey == _apiServiceConfig.DefaultProfileKey)
                        {
                            _serverTimestamp = apiProfile.GetResourceEnumerate().ReferenceTimestamp;
                            _timestampDifference = (apiProfile.GetResourceEnumerate().ReferenceTimestamp - GetLocalUtcTimestamp());
                        }

                        promise.Resolve(apiResponse);
                    }
                    else
                    {
                        promise.Fail(new ApiRequestFailedException(response));
                    }
                }
                else
                {
                    promise.Fail(new ApiUnexpectedResponseException(response, _apiResponseNullExceptionDescription, null));
                }
            }
            else
            {
                promise.Fail(new WebRequestException(_webResponseNullExceptionDescription));
            }
        }

        /// <summary>
        /// Coalesce works like ResourceEnumerate but uses the coalesce path, and its reply can
        /// initialize several profiles in one call. The same URI-to-profile bookkeeping and cancel
        /// forwarding apply.
        /// </summary>
        public IPromise<IApiResponse<T>> ResourceCoalesce<T>(string profileKey = null, IResourceCoalesceArgs resourceCoalesceArgs = null) where T : IResourceCoalescePayload
        {
            profileKey = profileKey ?? _apiServiceConfig.DefaultProfileKey;
            
            var responsePromise = new Promises.V1.Core.Promise<IApiResponse<T>>();
            
            var request = new ApiRequest(profileKey, _apiServiceConfig.ResourceEnumerate, HttpMethod.POST);

            if (resourceCoalesceArgs != null)
            {
                request.Arguments.Add(resourceCoalesceArgs);
            }

            PrepareRequest(request);

            IApiProfile apiProfile = GetProfile(request.ApiProfileKey);
            request.Uri = GetFullUri(apiProfile.ApiPath + _apiServiceConfig.ResourceCoalesce);
            
            string uriKey = request.Uri.ToString();

            if (!_uriToApiProfile.ContainsKey(uriKey))
            {
                _uriToApiProfile.Add(uriKey, profileKey);
            }
            else
            {
                _uriToApiProfile[uriKey] = profileKey;
            }

            var requestPromise = _webService.Request(request)
                .Then(ExecuteResponseMiddleware)
                .Then<Promises.V1.Core.Promise<IApiResponse<T>>>(OnResourceCoalesce, responsePromise)
                .Catch(responsePromise.Fail);

            responsePromise.CancelRequested += (sender, eventArgs) =>
            {
                requestPromise.RequestCancel();
            };
            
            return responsePromise;
        }
        
        public IPromise<IApiResponse<IResourceCoalescePayload>> ResourceCoalesce(string profileKey = null, IResourceCoalesceArgs resourceCoalesceArgs = null)
        {
            return ResourceCoalesce<IResourceCoalescePayload>(profileKey, resourceCoalesceArgs);
        }

        /// <summary>
        /// Unlike OnResourcEnumerate, this does not use the URI map, because each payload entry
        /// names its own profile.
        /// </summary>
        private void OnResourceCoalesce<T>(IWebResponse response, IPromise<IApiResponse<T>> promise) where T : IResourceCoalescePayload
        {
            if (response != null)
            {
                string uriKey = response.Uri.ToString();
                IApiResponse<T> apiResponse = null;

                try
                {
                    apiResponse = response.As<IApiResponse<T>>();
                }
                catch (Exception e)
                {
                    promise.Fail(new ApiUnexpectedResponseException(response, "Failed to Deserialize", e));

                    return;
                }

                if (apiResponse != null && apiResponse.Payload != null)
                {
                    if (apiResponse.Success)
                    {
                        // Each entry pairs a profile key with a dynamic object, which is converted
                        // to an enumerate payload and used to initialize the profile with that
                        // key.
                        foreach (var pair in apiResponse.Payload)
                        {
                            string profileKey = pair.Key;
                            IDynamicObject enumeratePayload = pair.Value;
                        
                            IApiProfile apiProfile = GetProfile(profileKey);
                            apiProfile.Initialize(enumeratePayload.ToObject<IResourceEnumeratePayload>());

                            // As in enumerate, the clock offset is taken only from the entry for
                            // the default profile.
                            if (apiProfile.Key == _apiServiceConfig.DefaultProfileKey)
                            {
                                _serverTimestamp = apiProfile.GetResourceEnumerate().ReferenceTimestamp;
                                _timestampDifference = (apiProfile.GetResourceEnumerate().ReferenceTimestamp - GetLocalUtcTimestamp());
                            }
                        }
                        
                        promise.Resolve(apiResponse);
                    }
                    else
                    {
                        promise.Fail(new ApiRequestFailedException(response));
                    }
                }
                else
                {
                    promise.Fail(new ApiUnexpectedResponseException(response, _apiResponseNullExceptionDescription, null));
                }
            }
            else
            {
                promise.Fail(new WebRequestException(_webResponseNullExceptionDescription));
            }
        }

        /// <summary>
        /// Only a known id whose promise is still Running is cancelled; any other id is ignored.
        /// </summary>
        public void CancelRequest(int requestId)
        {
            if (_requests.ContainsKey(requestId) && _requests[requestId].State == PromiseState.Running)
            {
                _requests[requestId].RequestCancel();   
            }
        }

        /// <summary>
        /// This adds the field or replaces it; ApplyDefaultFields later copies these values onto
        /// every prepared request.
        /// </summary>
        public void AddDefaultField(string fieldKey, string value)
        {
            if (!_defaultFields.ContainsKey(fieldKey))
            {
                _defaultFields.Add(fieldKey, value);
            }
            else
            {
                _defaultFields[fieldKey] = value;
            }
        }

        public void RemoveDefaultField(string fieldKey)
        {
            // Removing a key that is not present does nothing.
            _defaultFields.Remove(fieldKey);
        }

        /// <summary>
        /// The order matters: the default profile key, then the arguments serialized as one JSON
        /// "arguments" field, then default fields and headers, which overwrite request values.
        /// Middleware runs last, so it sees, and can change, everything added before it.
        /// </summary>
        private void PrepareRequest(IApiRequest request)
        {
            request.ApiProfileKey = request.ApiProfileKey ?? _apiServiceConfig.DefaultProfileKey;
            
            if (request.Arguments.Count > 0)
            {
                request.Fields.Add("arguments", _jsonService.Serialize(request.Arguments));
            }

            ApplyDefaultFields(request);
            ApplyDefaultHeaders(request);
            
            foreach (var requestMiddleware in _requestMiddleware)
            {
                requestMiddleware.Execute(request);
            }
        }

        /// <summary>
        /// Throws InvalidApiRequestException when the profile or its endpoint key is missing;
        /// Request turns this into a failed promise. A missing profile is also logged by
        /// GetProfile.
        /// </summary>
        private void ApplyFullUriFromProfile(IApiRequest request)
        {
            IApiProfile apiProfile = GetProfile(request.ApiProfileKey);
            
            if (apiProfile != null)
            {
                string endpoint = apiProfile.GetEndpointPath(request.EndpointKey);
                
                if (endpoint != null)
                {
                    request.Uri = GetFullUri(endpoint);   
                }
                else
                {
                    throw new InvalidApiRequestException("Could not find endpoint for key: " + request.EndpointKey);
                }
            }
            else
            {
                throw new InvalidApiRequestException("Could not find profile for key: " + request.ApiProfileKey);
            }
        }

        /// <summary>
        /// As with headers, a default field replaces a request field with the same key.
        /// </summary>
        private void ApplyDefaultFields(IApiRequest request)
        {
            foreach (var field in _defaultFields)
            {
                if (!request.Fields.ContainsKey(field.Key))
                {
                    request.Fields.Add(field.Key, field.Value);
                }
                else
                {
                    request.Fields[field.Key] = field.Value;
                }
            }
        }

        private void ExecuteResponseMiddleware(IWebResponse webResponse)
        {
            foreach (var responseMiddleware in _responseMiddleware)
            {
                responseMiddleware.Execute(webResponse);
            }
        }

        /// <summary>
        /// The base send path: prepare, resolve the URI from the request's EndpointKey, send, and
        /// run response middleware. An unknown profile or endpoint comes back as an already failed
        /// promise rather than an exception.
        /// </summary>
        public IPromise<IWebResponse> Request(IApiRequest request)
        {
            PrepareRequest(request);

            try
            {
                ApplyFullUriFromProfile(request);
            }
            catch (InvalidApiRequestException e)
            {
                return Promises.V1.Core.Promise<IWebResponse>.Failed(e);
            }

            return _webService.Request(request)
                .Then(ExecuteResponseMiddleware);
        }

        /// <summary>
        /// Request with the response read as T: it resolves when the response parses and reports
        /// Success, and fails otherwise.
        /// </summary>
        public IPromise<T> Request<T>(IApiRequest request) where T : IApiResponse
        {
            var responsePromise = new Promises.V1.Core.Promise<T>();
            var requestPromise = Request(request)
                .Then(response => OnRequest(response, responsePromise))
                .Catch(responsePromise.Fail);

            // Cancelling the returned promise cancels the underlying request chain.
            responsePromise.CancelRequested += (sender, eventArgs) =>
            {
                requestPromise.RequestCancel();
            };

            return responsePromise;
        }

        /// <summary>
        /// This resolves only when the response exists, parses into a non-null T, and both the
        /// transport's and the body's Success flags are true; each other case fails with its own
        /// exception.
        /// </summary>
        private void OnRequest<T>(IWebResponse response, IPromise<T> promise) where T : IApiResponse
        {
            if (response == null)
            {
                promise.Fail(new WebRequestException(_webResponseNullExceptionDescription));
                return;
            }

            T apiResponse;
            try
            {
                apiResponse = response.As<T>();
            }
            catch (Exception e)
            {
                promise.Fail(new ApiUnexpectedResponseException(response, "Failed to Deserialize", e));
                return;
            }

            if (apiResponse == null)
            {
                promise.Fail(new ApiUnexpectedResponseException(response, _apiResponseNullExceptionDescription, null));
            }
            else if (!response.Success || !apiResponse.Success)
            {
                promise.Fail(new ApiRequestFailedException(response));
            }
            else
            {
                promise.Resolve(apiResponse);
            }
        }

        public void RegisterMiddleware(IApiRequestMiddleware apiRequestMiddleware)
        {
            _requestMiddleware.Add(apiRequestMiddleware);
        }

        public void RegisterMiddleware(IApiResponseMiddleware apiResponseMiddleware)
        {
            _responseMiddleware.Add(apiResponseMiddleware);
        }
        
        /// <summary>
        /// Returns local time corrected by the last recorded server offset.
        /// </summary>
        public long GetTimestamp()
        {
            return GetServerAdjustedLocalUtcTimestamp();
        }

        public long GetLastServerTimestamp()
        {
            return _serverTimestamp;
        }

        /// <summary>
        /// Seconds since the Unix epoch in UTC; the cast drops the fractional part, so 12.9 seconds
        /// becomes 12.
        /// </summary>
        public long GetLocalUtcTimestamp()
        {
            TimeSpan timestampDifference = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            return (long) timestampDifference.TotalSeconds;
        }

        public long GetServerAdjustedLocalUtcTimestamp()
        {
            // For example, with local time 1005 and a stored difference of 10, this returns 1015.
            return GetLocalUtcTimestamp() + _timestampDifference;
        }
    }
}
