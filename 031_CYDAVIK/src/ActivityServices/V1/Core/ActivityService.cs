/*
 * Wraps each activity and checkpoint server call in a promise: each of the five request methods
 * builds a POST ApiRequest from an operation key and the caller's request object, sends it through
 * the injected IApiService, and resolves or fails its own promise from the reply. Cancelling a
 * returned promise forwards the cancel to the underlying request promise. Interaction events from
 * AddInteractionEvent are buffered in one shared list. A successful StartActivity empties that
 * list and EndActivity moves it into its request, so the expected order is start, add events, end.
 * Only starting and ending an activity raise events.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.ActivityServices.V1.Events;
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.ActivityServices.V1.Payloads;
using CYDAVIK.ApiServices.V1.Core;
using CYDAVIK.ApiServices.V1.Exceptions;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.WebServices.Interfaces.V1.Exceptions;
using CYDAVIK.WebServices.V1.Core;
using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Core
{
    public class ActivityService : IActivityService
    {
        /// <summary>
        /// Operation keys given to ApiRequest as its first argument; each request method sends one
        /// of these.
        /// </summary>
        public const string StartActivityKey = "activity_start";
        public const string EndActivityKey = "activity_finish";
        public const string SetDataKey = "activity_set_data";
        public const string StartGroupKey = "curriculum_group_start";
        public const string CheckpointStartKey = "checkpoint_start";
        public const string CheckpointEndKey = "checkpoint_finish";
        /// <summary>
        /// Failure descriptions for the two null cases: one for a reply whose conversion to
        /// ApiResponse yields null, one for no web response at all.
        /// </summary>
        private const string _apiResponseNullExceptionDescription = "ApiResponse was null.";
        private const string _webResponseNullExceptionDescription = "WebResponse was null.";

        /// <summary>
        /// Raised by StartActivity and EndActivity only: the Requested events right after the
        /// request is handed to the API service, the Started and Ended events on a successful reply
        /// just before the promise resolves.
        /// </summary>
        public event EventHandler<ActivityStartRequestedEventArgs> ActivityStartRequested;
        public event EventHandler<ActivityStartedEventArgs> ActivityStarted;
        public event EventHandler<ActivityEndRequestedEventArgs> ActivityEndRequested;
        public event EventHandler<ActivityEndedEventArgs> ActivityEnded;

        private IApiService _apiService;
        private ILogService _logService;
        
        /// <summary>
        /// Interaction log shared between calls: appended by AddInteractionEvent, emptied by a
        /// successful StartActivity and moved into the request by EndActivity.
        /// </summary>
        private List<IActivityInteractionEvent> _interactionEvents = new List<IActivityInteractionEvent>();
        
        public ActivityService (IApiService apiService, ILogService logService)
        {
            _apiService = apiService;
            _logService = logService;
        }
        
        /// <summary>
        /// Resolves with the payload of the server's start reply. On success it also resets the
        /// interaction log and raises ActivityStarted; T picks the concrete response type the reply
        /// is read as.
        /// </summary>
        public IPromise <T> StartActivity <T>(IActivityStartRequest args)
            where T : IActivityStartResponse
        {
            var promise = new Promise<T>();
            var request = new ApiRequest(StartActivityKey, HttpMethod.POST);
            request.Arguments.Add(args);
            // Checks run in order: a null web response, then an unsuccessful one, fail with
            // WebRequestFailedException; a reply that converts to null fails with
            // ApiUnexpectedResponseException; a converted reply whose Success is false fails with
            // ApiRequestFailedException. The payload is returned only when every check passes. The
            // other request methods repeat this chain.
            request.SuccessCallback = (response) =>
            {
                if (response != null)
                {
                    if (response.Success)
                    {
                        var apiResponse = response.As<ApiResponse<T>>();
                        if (apiResponse != null)
                        {
                            if (apiResponse.Success)
                            {
                                // Cleared only on success, so the new activity starts with an
                                // empty log and any events added before the start was confirmed
                                // are dropped.
                                _interactionEvents.Clear();

                                // Raised ahead of Resolve, so event listeners run before promise
                                // consumers.
                                ActivityStarted?.Invoke(this, new ActivityStartedEventArgs(args, apiResponse.Payload));
                                
                                promise.Resolve(apiResponse.Payload);
                            }
                            else
                            {
                                promise.Fail(new ApiRequestFailedException(response));
                            }
                        }
                        else
                        {
                            promise.Fail(new ApiUnexpectedResponseException(response, _apiResponseNullExceptionDescription));
                        }
                    }
                    else
                    {
                        promise.Fail(new WebRequestFailedException (response.GetText()));    
                    }                    
                }
                else
                {
                    promise.Fail(new WebRequestFailedException (_webResponseNullExceptionDescription));
                }
            };
            request.FailureCallback = (response) =>
            {
                // Passes the response text when a response exists and null otherwise.
                promise.Fail(new WebRequestTimeoutException (response?.GetText()));
            };
            
            // The request promise is kept so that a cancel on the returned promise can reach it.
            var requestPromise = _apiService.Request <IApiResponse>(request);

            ActivityStartRequested?.Invoke(this, new ActivityStartRequestedEventArgs(args));
            
            // This handler only forwards the cancel to the API request; it does not fail the
            // returned promise itself.
            promise.CancelRequested += ((sender, eventArgs) =>
            {
                requestPromise.RequestCancel();
            });
            
            return promise;
        }
        
        /// <summary>
        /// Sends the end-of-activity request with the buffered interaction log attached and
        /// resolves with the server's end reply payload. It changes the caller's request object by
        /// filling or extending its ActivityInstanceLog.
        /// </summary>
        public IPromise <T> EndActivity <T>(IActivityEndRequest request)
            where T : IActivityEndResponse
        {
            // A null log gets a fresh copy of the buffer, which is needed because the buffer is
            // cleared next and would otherwise empty the request's list as well. A supplied log
            // keeps its entries and gets the buffer appended: 2 caller entries plus 3 buffered
            // ones send 5.
            if (request.ActivityInstanceLog == null)
            {
                request.ActivityInstanceLog = new List<IActivityInteractionEvent>(_interactionEvents);
            }
            else
            {
                request.ActivityInstanceLog.AddRange(_interactionEvents);
            }

            // The buffer is emptied before the request is sent, so events added from now on are
            // not part of this end request.
            _interactionEvents.Clear();
            
            var promise = new Promise<T>();
            var apiRequest = new ApiRequest(EndActivityKey, HttpMethod.POST);
            apiRequest.Arguments.Add(request);
            apiRequest.SuccessCallback = (response) =>
            {
                if (response != null)
                {
                    if (response.Success)
                    {
                        var apiResponse = response.As<ApiResponse<T>>();
                        if (apiResponse != null)
                        {
                            if (apiResponse.Success)
                            {
                                // Raised before Resolve, so listeners see the end before promise
                                // consumers.
                                ActivityEnded?.Invoke(this, new ActivityEndedEventArgs(request, apiResponse.Payload));
                                
                                promise.Resolve(apiResponse.Payload);
                            }
                            else
                            {
                                promise.Fail(new ApiRequestFailedException(response));
                            }
                        }
                        else
                        {
                            promise.Fail(new ApiUnexpectedResponseException(response, _apiResponseNullExceptionDescription));
                        }
                    }
                    else
                    {
                        promise.Fail(new WebRequestFailedException (response.GetText()));    
                    }                    
                }
                else
                {
                    promise.Fail(new WebRequestFailedException (_webResponseNullExceptionDescription));
                }
            };
            apiRequest.FailureCallback = (response) =>
            {
                promise.Fail(new WebRequestTimeoutException (response?.GetText()));
            };
            
            var requestPromise = _apiService.Request <IApiResponse>(apiRequest);

            ActivityEndRequested?.Invoke(this, new ActivityEndRequestedEventArgs(request));
            
            promise.CancelRequested += ((sender, args) =>
            {
                requestPromise.RequestCancel();
            });
            
            return promise;
        }
        
        /// <summary>
        /// Posts activity data of any type and resolves without a value. The reply is read as the
        /// non-generic ApiResponse, and no events are raised.
        /// </summary>
        public IPromise SetData <T>(IActivitySetDataRequest <T> request)
        {
            var promise = new Promise();
            var apiRequest = new ApiRequest(SetDataKey, HttpMethod.POST);
            apiRequest.Arguments.Add(request);
            apiRequest.SuccessCallback = (response) =>
            {
                if (response != null)
                {
                    if (response.Success)
                    {
                        var apiResponse = response.As<ApiResponse>();
                        if (apiResponse != null)
                        {
                            if (apiResponse.Success)
                            {
                                promise.Resolve();
                            }
                            else
                            {
                                promise.Fail(new ApiRequestFailedException(response));
                            }
                        }
                        else
                        {
                            promise.Fail(new ApiUnexpectedResponseException(response, _apiResponseNullExceptionDescription));
                        }
                    }
                    else
                    {
                        promise.Fail(new WebRequestFailedException (response.GetText()));    
                    }                    
                }
                else
                {
                    promise.Fail(new WebRequestFailedException (_webResponseNullExceptionDescription));
                }
            };
            apiRequest.FailureCallback = (response) =>
            {
                promise.Fail(new WebRequestTimeoutException (response?.GetText()));
            };
            
            var requestPromise = _apiService.Request <IApiResponse>(apiRequest);
            
            promise.CancelRequested += ((sender, args) =>
            {
                requestPromise.RequestCancel();
            });
            
            return promise;
        }
        
        /// <summary>
        /// Uses the same request and reply handling as StartActivity but with the checkpoint key.
        /// It neither touches the interaction log nor raises events.
        /// </summary>
        public IPromise <T> StartCheckpoint <T>(ICheckpointStartRequest request) where T : IActivityStartResponse
        {
            var promise = new Promise<T>();
            var apiRequest = new ApiRequest(CheckpointStartKey, HttpMethod.POST);
            apiRequest.Arguments.Add(request);
            apiRequest.SuccessCallback = (response) =>
            {
                if (response != null)
                {
                    if (response.Success)
                    {
                        var apiResponse = response.As<ApiResponse<T>>();
                        if (apiResponse != null)
                        {
                            if (apiResponse.Success)
                            {
                                promise.Resolve(apiResponse.Payload);
                            }
                            else
                            {
                                promise.Fail(new ApiRequestFailedException(response));
                            }
                        }
                        else
                        {
                            promise.Fail(new ApiUnexpectedResponseException(response, _apiResponseNullExceptionDescription));
                        }
                    }
                    else
                    {
                        promise.Fail(new WebRequestFailedException (response.GetText()));    
                    }                    
                }
                else
                {
                    promise.Fail(new WebRequestFailedException (_webResponseNullExceptionDescription));
                }
            };
            apiRequest.FailureCallback = (response) =>
            {
                promise.Fail(new WebRequestTimeoutException (response?.GetText()));
            };
            
            var requestPromise = _apiService.Request <IApiResponse>(apiRequest);
            
            promise.CancelRequested += ((sender, args) =>
            {
                requestPromise.RequestCancel();
            });
            
            return promise;
        }
        
        /// <summary>
        /// Mirrors StartCheckpoint for the checkpoint end call; unlike EndActivity, it leaves the
        /// interaction log untouched.
        /// </summary>
        public IPromise <T> EndCheckpoint <T>(ICheckpointEndRequest request) where T : IActivityEndResponse
        {
            var promise = new Promise<T>();
            var apiRequest = new ApiRequest(CheckpointEndKey, HttpMethod.POST);
            apiRequest.Arguments.Add(request);
            apiRequest.SuccessCallback = (response) =>
            {
                if (response != null)
                {
                    if (response.Success)
                    {
                        var apiResponse = response.As<ApiResponse<T>>();
                        if (apiResponse != null)
                        {
                            if (apiResponse.Success)
                            {
                                promise.Resolve(apiResponse.Payload);
                            }
                            else
                            {
                                promise.Fail(new ApiRequestFailedException(response));
                            }
                        }
                        else
                        {
                            promise.Fail(new ApiUnexpectedResponseException(response, _apiResponseNullExceptionDescription));
                        }
                    }
                    else
                    {
                        promise.Fail(new WebRequestFailedException (response.GetText()));    
                    }                    
                }
                else
                {
                    promise.Fail(new WebRequestFailedException (_webResponseNullExceptionDescription));
                }
            };
            apiRequest.FailureCallback = (response) =>
            {
                promise.Fail(new WebRequestTimeoutException (response?.GetText()));
            };
            
            var requestPromise = _apiService.Request <IApiResponse>(apiRequest);
            
            promise.CancelRequested += ((sender, args) =>
            {
                requestPromise.RequestCancel();
            });
            
            return promise;
        }

        /// <summary>
        /// Wraps the payload, stamps it with the API service's timestamp at the moment of the call,
        /// and appends it to the shared log for the next EndActivity.
        /// </summary>
        public void AddInteractionEvent<T>(T eventPayload)
        {
            var logEvent = new ActivityInteractionEvent<T>(eventPayload);
            logEvent.Timestamp = _apiService.GetTimestamp();
            _interactionEvents.Add(logEvent);
        }
    }
}
