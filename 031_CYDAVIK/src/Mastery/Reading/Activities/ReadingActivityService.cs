/*
 * Wraps the server calls that start, cancel and end a reading activity, flush buffered analytics
 * events and report errors. Each public start, cancel, end or flush call resets that kind's
 * attempt counter and hands a new promise to a Send method, which posts an ApiRequest. A failed
 * request either waits and calls the Send method again, or fails the caller's promise once retries
 * are disabled or used up. Events gathered by AddAnalyticsEvent build up in one shared buffer that
 * cancel, end and flush turn into payloads. Start records the time and activity id that a later
 * cancel or end reads, so start is expected to come first.
 */
using CYDAVIK.ActivityServices.V1.Events;
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.ApiServices.V1.Core;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Mastery.Reading.Analytics.Payloads;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.ApiServices;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.WebServices.V1.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Activities
{
    /// <summary>
    /// An implementation of the CYDAVIK.ActivityServices.V1.Interfaces.IActivityService interface.
    /// </summary>
    public class ReadingActivityService : IReadingActivityService, IActivityService
    {
        /// <summary>
        /// Request keys passed to ApiRequest; each one picks the back-end call that a Send method
        /// or ReportError posts to.
        /// </summary>
        private const string _startActivityKey = "user_start_activity";
        private const string _cancelActivityKey = "user_cancel_activity";
        private const string _endActivityKey = "user_end_activity";
        private const string _eventLogKey = "event_log";
        private const string _errorLogKey = "event_error";
        /// <summary>
        /// Format strings with one {0} slot, filled with the exception when
        /// OnActivityRequestFailure logs a final failure.
        /// </summary>
        private const string _activityStartErrorFormat = "Activity Start failed. Exception: {0}";
        private const string _activityCancelErrorFormat = "Activity Cancel failed. Exception: {0}";
        private const string _activityEndErrorFormat = "Activity End failed. Exception: {0}";
        private const string _eventLogErrorFormat = "Flush Analytics (event_log) failed. Exception: {0}";
        private const string _errorLogErrorFormat = "Error Log failed. Exception: {0}";
        /// <summary>
        /// Looked up in the last web response, both as a plain substring check and as a JSON key,
        /// by ParseLastWebResponse.
        /// </summary>
        private const string _responseTokenKey = "request_token";

        /// <summary>
        /// Nothing in this class assigns these fields; they are expected to be filled by the
        /// container through the Inject attribute before any public method is called, since the
        /// constructor does not touch them.
        /// </summary>
        [Inject] private IApiService _apiService;
        [Inject] private ILogService _logService;
        [Inject] private CYDAVIK.Mastery.Reading.Analytics.Interfaces.IAnalyticsService _analyticsService;
        [Inject] private CYDAVIK.JsonServices.V1.Interfaces.IJsonService _jsonService;
        [Inject] private CYDAVIK.CoroutineServices.V1.Interfaces.ICoroutineService _coroutineServices;
        [Inject] private IApiRetryRequestHelper _apiRetryHelper;

        /// <summary>
        /// Receives the seconds played each time an activity is cancelled or ended.
        /// </summary>
        [Inject] private IProgressBarService _progressBarService;

        /// <summary>
        /// When false, the next successful end keeps the analytics buffer instead of clearing it. A
        /// successful cancel and EndFTUE set it to false; OnActivityEnded and
        /// OnActivityRequestFailure set it back to true.
        /// </summary>
        private bool _shouldClearLogsInEndActivity = true;

        /// <summary>
        /// Shared buffer of analytics events. It is cleared in place and never replaced, and is
        /// read by cancel, end and flush to build their payloads.
        /// </summary>
        private readonly List<IAnalyticsEvent> _analyticsEvents;
        public ReadingActivityService()
        {
            _analyticsEvents = new List<IAnalyticsEvent>();
        }

        /// <summary>
        /// One counter covers every pending start; each public start call resets it to zero and
        /// each Send call adds one.
        /// </summary>
        private int _attemptsStartActivity;


        /// <summary>
        /// Start, end and cancel each raise a Requested event on every attempt and a completion
        /// event once the server answers.
        /// </summary>
        public event System.EventHandler<ActivityStartRequestedEventArgs> ActivityStartRequested;
        public event System.EventHandler<ActivityStartedEventArgs> ActivityStarted;
        public event System.EventHandler<ActivityEndRequestedEventArgs> ActivityEndRequested;
        public event System.EventHandler<ActivityEndedEventArgs> ActivityEnded;
        public event System.EventHandler<ActivityEndRequestedEventArgs> ActivityCancelRequested;
        public event System.EventHandler<ActivityEndedEventArgs> ActivityCancelled;

        ///In Mastery Reading, StartFTUE is used when there is an FTUE and the student clicks on a thumbnail, 
        ///but has not clicked the play button yet. In this situation, the CID and activityIDs will be different. 
        ///The end FTUE call happens when play is clicked. However, it is also possible that the student will not click 
        ///on play. In this case, the student must complete the FTUE level the next time he/she plays.
        public IPromise<T> StartFTUE<T>(ReadingActivityStartRequest activityRequest) where T : IActivityStartResponse
        {
            // Unlike StartActivity, this leaves the analytics buffer, the start time and the
            // stored activity id as they are, and attaches no BI payload.
            IPromise<T> activityStartedPromise = new Promise<T>();
            _attemptsStartActivity = 0;
            SendStartActivity(activityRequest, activityStartedPromise);
            return activityStartedPromise;
        }

        /// <summary>
        /// Set only by the ReadingActivityStartRequest overload of StartActivity and reused for the
        /// BI payloads of later cancel and end calls; both stay empty until that overload runs.
        /// </summary>
        private string _startActivityCID = "";
        private string _startActivtyPageDetail = "";
        public IPromise<T> StartActivity<T>(ReadingActivityStartRequest activityRequest) where T : IActivityStartResponse
        {
            _analyticsEvents.Clear();

            _startActivityCID = activityRequest.ActivityId;
            // For an ActivityId of "abc" this gives "reading mastery
            // member::activities::games::abc".
            _startActivtyPageDetail = $"reading mastery member::activities::games::{activityRequest.ActivityId}";
            activityRequest.BiAnalyticsPayload =
               _analyticsService.GetDefaultBiAnalyticsPayload(_startActivityCID, _startActivtyPageDetail);

            // The cast picks the interface overload, which records the start time, clears the
            // buffer again and sends the request.
            return StartActivity<T>((IActivityStartRequest)activityRequest);
        }

        /// <summary>
        /// Time.time in seconds when the last activity started, as recorded by the
        /// IActivityStartRequest overload of StartActivity; cancel and end subtract it to get play
        /// time. It is not reset afterwards, so two end calls both measure from the same start.
        /// </summary>
        private float _inGameTime = 0;

        public IPromise<T> StartActivity<T>(IActivityStartRequest activityRequest) where T : IActivityStartResponse
        {
            _inGameTime = Time.time;
            _analyticsEvents.Clear();
            IPromise<T> activityStartedPromise = new Promise<T>();
            // The counter restarts here, so every new start gets the full number of retries.
            _attemptsStartActivity = 0;
            SendStartActivity(activityRequest, activityStartedPromise);
            return activityStartedPromise;
        }

        private void SendStartActivity<T>(IActivityStartRequest activityRequest, IPromise<T> activityStartedPromise) where T : IActivityStartResponse
        {
            ApiRequest apiRequest = new ApiRequest(_startActivityKey, HttpMethod.Post);
            apiRequest.Arguments.Add(activityRequest);
            // The counter is raised before the check. With MaxAttempts 3 and retries enabled,
            // attempts 1 to 3 take the retry branch and attempt 4 takes the final branch, so up to
            // four requests are sent. With retries disabled the first request is also the last.
            _attemptsStartActivity += 1;
            IPromise <IApiResponse<T>> requestPromise;
            if (_attemptsStartActivity <= _apiRetryHelper.MaxAttempts && _apiRetryHelper.Enabled)
            {
                requestPromise = _apiService.Request<IApiResponse<T>>(apiRequest)
                    .Then(apiResponse => OnActivityStarted(apiResponse, activityRequest, activityStartedPromise))
                .Catch(exception =>
                {
                    OnStartActivityFailRetry(exception, activityRequest, activityStartedPromise);
                });
                
            }
            else
            {
                 // Final attempt: a failure here fails the caller's promise through
                 // OnActivityRequestFailure, with no further retry.
                 requestPromise = _apiService.Request<IApiResponse<T>>(apiRequest)
                    .Then(apiResponse => OnActivityStarted(apiResponse, activityRequest, activityStartedPromise))
                .Catch(exception =>
                {
                    OnActivityRequestFailure(exception, _activityStartErrorFormat, activityStartedPromise);
                });

            }
            // Raised on every attempt, retries included, so listeners may see several start
            // requests for one StartActivity call.
            if (ActivityStartRequested != null)
            {
                ActivityStartRequested(this, new ActivityStartRequestedEventArgs(activityRequest));
            }
            // Each attempt adds its own handler to the same outer promise, so cancelling that
            // promise calls RequestCancel on the request promise of every attempt made so far.
            activityStartedPromise.CancelRequested += (a, b) =>
            {
                requestPromise.RequestCancel();
            };
        }

        private void OnStartActivityFailRetry<T>(Exception exception, IActivityStartRequest activityRequest, IPromise<T> activityStartedPromise) where T : IActivityStartResponse
        {
            // Reads the counter as it stands after the failed attempt, for example "attempt 2 out
            // of 3".
            string error =  "Start Activity attempt " + _attemptsStartActivity + " out of " + _apiRetryHelper.MaxAttempts + " failed.  Exception = "
                + exception.Message + ". Retrying.";
            _logService.Fatal(error);

            ReportError(ErrorSeverity.ERROR, error, "", null);

            // The retry runs later as a coroutine, so this returns at once and the caller's
            // promise stays pending.
            _coroutineServices.RunCoroutine(WaitOneSecondThenRetryStartActivity(activityRequest, activityStartedPromise));
        }

        System.Collections.Generic.IEnumerator<float> WaitOneSecondThenRetryStartActivity<T>(IActivityStartRequest activityRequest, IPromise<T> activityStartedPromise) where T : IActivityStartResponse
        {
            // The pause length comes from the retry helper's TimeOutDuration, not from a fixed
            // value.
            yield return _coroutineServices.WaitForSeconds(_apiRetryHelper.TimeOutDuration);

            // Reuses the same request object and outer promise and does not reset the counter, so
            // each retry moves toward the final branch.
            SendStartActivity(activityRequest, activityStartedPromise);
        }

        private void OnActivityStarted<T>(IApiResponse<T> apiResponse, IActivityStartRequest activityRequest, IPromise<T> activityStartedPromise) where T : IActivityStartResponse
        {
            _logService.Info("Activity successfully started.");

            // Listeners get the event before the caller's promise resolves with the same payload.
            if (ActivityStarted != null)
            {
                ActivityStarted(this, new ActivityStartedEventArgs(activityRequest, apiResponse.Payload));
            }

            activityStartedPromise.Resolve(apiResponse.Payload);
        }

        private int _attemptsCancelActivity;

        public IPromise<T> CancelActivity<T>(ReadingActivityEndRequest activityRequest) where T : IActivityEndResponse
        {
            // For a start at Time.time 120.0 and a cancel at 185.5, 65.5 seconds are added to the
            // progress bar.
            var time = Time.time - _inGameTime;
            _progressBarService.AddPlayTime(time);

            // The buffered events go into the cancel request without being removed; they are
            // cleared only after the server confirms the cancel.
            AnalyticsPayload analyticsPayload = _analyticsService.CreatePayloadWithEvents(_analyticsEvents, AnalyticsEventType.Game);
            activityRequest.AnalyticsPayload = analyticsPayload;
            activityRequest.BiAnalyticsPayload =
                _analyticsService.GetDefaultBiAnalyticsPayload(_startActivityCID, _startActivtyPageDetail);

            IPromise<T> activityCancelledPromise = new Promise<T>();
            // Cancel has its own counter, so it retries independently of start and end.
            _attemptsCancelActivity = 0;
            SendCancelActivity(activityRequest, activityCancelledPromise);
            return activityCancelledPromise;
        }

        private void SendCancelActivity<T>(ReadingActivityEndRequest activityRequest, IPromise<T> activityCancelledPromise) where T : IActivityEndResponse
        {
            ApiRequest apiRequest = new ApiRequest(_cancelActivityKey, HttpMethod.Post);
            apiRequest.Arguments.Add(activityRequest);
            _attemptsCancelActivity += 1;
            IPromise<IApiResponse<T>> requestPromise;
            // Same retry pattern as start: up to MaxAttempts retries after the first request, then
            // a final attempt that fails the promise on error.
            if (_attemptsCancelActivity <= _apiRetryHelper.MaxAttempts && _apiRetryHelper.Enabled)
            {
                requestPromise = _apiService.Request<IApiResponse<T>>(apiRequest)
                    .Then(apiResponse => OnActivityCancelled(apiResponse, activityRequest, activityCancelledPromise))
                .Catch(exception =>
                {
                    OnActivityCancelledErrorRetry<T>(exception, activityRequest, activityCancelledPromise);
                });
            }
            else
            {
                 requestPromise = _apiService.Request<IApiResponse<T>>(apiRequest)
                    .Then(apiResponse => OnActivityCancelled(apiResponse, activityRequest, activityCancelledPromise))
                .Catch(exception =>
                {
                    OnActivityRequestFailure(exception, _activityCancelErrorFormat, activityCancelledPromise);
                });

            }
            if (ActivityCancelRequested != null)
            {
                ActivityCancelRequested(this, new ActivityEndRequestedEventArgs(activityRequest));
            }
            activityCancelledPromise.CancelRequested += (a, b) =>
            {
                requestPromise.RequestCancel();
            };
        }

        private void OnActivityCancelledErrorRetry<T>(Exception exception, ReadingActivityEndRequest activityRequest, IPromise<T> activityCancelledPromise) where T : IActivityEndResponse
        {
            // Built from the cancel counter after the failed attempt and sent both to the log and
            // to ReportError.
            string error = "Activity Cacnel attempt " + _attemptsCancelActivity + " out of " + _apiRetryHelper.MaxAttempts + " failed.  Exception = "
                + exception.Message+". Retrying.";
            _logService.Fatal(error);

            ReportError(ErrorSeverity.ERROR, error, "", null);

            _coroutineServices.RunCoroutine(WaitOneSecondThenRetryActivityCancel(activityRequest, activityCancelledPromise));
        }

        System.Collections.Generic.IEnumerator<float> WaitOneSecondThenRetryActivityCancel<T>(ReadingActivityEndRequest activityRequest, IPromise<T> activityCancelledPromise) where T : IActivityEndResponse
        {
            yield return _coroutineServices.WaitForSeconds(_apiRetryHelper.TimeOutDuration);
            SendCancelActivity(activityRequest, activityCancelledPromise);
        }

        private void OnActivityCancelled<T>(IApiResponse<T> apiResponse, IActivityEndRequest activityRequest, IPromise<T> activityCancelledPromise) where T : IActivityEndResponse
        {
            _logService.Info("Activity successfully cancelled.");

            if (ActivityCancelled != null)
            {
                ActivityCancelled(this, new ActivityEndedEventArgs(activityRequest, apiResponse.Payload));
            }

            // The buffer is cleared here, and the flag below makes the next successful end skip
            // its own clearing.
            _analyticsEvents.Clear();
            activityCancelledPromise.Resolve(apiResponse.Payload);
            _shouldClearLogsInEndActivity = false;
        }

        private int _attemptsEndActivity = 0;

        public IPromise<T> EndActivity<T>(ReadingActivityEndRequest activityRequest) where T : IActivityEndResponse
        {
            // The payload is built from the buffer as it stands when this is called; events added
            // later are not in this request.
            AnalyticsPayload analyticsPayload = _analyticsService.CreatePayloadWithEvents(_analyticsEvents, AnalyticsEventType.Game);
            activityRequest.AnalyticsPayload = analyticsPayload;
            activityRequest.BiAnalyticsPayload =
                _analyticsService.GetDefaultBiAnalyticsPayload(_startActivityCID, _startActivtyPageDetail);
            // The cast picks the interface overload, which adds play time and sends the request;
            // that overload attaches no payloads of its own.
            return EndActivity<T>((IActivityEndRequest)activityRequest);
        }

        public IPromise<T> EndActivity<T>(IActivityEndRequest activityRequest) where T : IActivityEndResponse
        {
            // Play time is counted here, so both end overloads and EndFTUE add it.
            var time = Time.time - _inGameTime;
            _progressBarService.AddPlayTime(time);

            IPromise<T> activityEndedPromise = new Promise<T>();
            _attemptsEndActivity = 0;
            SendEndActivity(activityRequest, activityEndedPromise);
            return activityEndedPromise;
        }

        private void SendEndActivity<T>(IActivityEndRequest activityRequest, IPromise<T> activityEndedPromise) where T : IActivityEndResponse
        {
            ApiRequest apiRequest = new ApiRequest(_endActivityKey, HttpMethod.Post);
            apiRequest.Arguments.Add(activityRequest);
            _attemptsEndActivity += 1;
            IPromise<IApiResponse<T>> requestPromise; ;
            // Same retry pattern as start, using the end counter.
            if (_attemptsEndActivity <= _apiRetryHelper.MaxAttempts && _apiRetryHelper.Enabled)
            {
                requestPromise = _apiService.Request<IApiResponse<T>>(apiRequest)
                    .Then(apiResponse => OnActivityEnded(apiResponse, activityRequest, activityEndedPromise))
                .Catch(exception =>
                {
                    OnEndActivityFailRetry(exception, activityRequest, activityEndedPromise);
                });
            }
            else
            {
                 requestPromise = _apiService.Request<IApiResponse<T>>(apiRequest)
                    .Then(apiResponse => OnActivityEnded(apiResponse, activityRequest, activityEndedPromise))
                .Catch(exception =>
                {
                    OnActivityRequestFailure(exception, _activityEndErrorFormat, activityEndedPromise);
                });

            }
            if (ActivityEndRequested != null)
            {
                ActivityEndRequested(this, new ActivityEndRequestedEventArgs(activityRequest));
            }
            activityEndedPromise.CancelRequested += (a, b) =>
            {
                requestPromise.RequestCancel();
            };
        }

        private void OnEndActivityFailRetry<T>(Exception exception, IActivityEndRequest activityRequest, IPromise<T> activityEndedPromise) where T : IActivityEndResponse
        {
            string error = "End Activity attempt " + _attemptsEndActivity + " out of " + _apiRetryHelper.MaxAttempts + " failed.  Exception = "
                + exception.Message + ". Retrying.";
            _logService.Fatal(error);

            ReportError(ErrorSeverity.ERROR, error, "", null);

            _coroutineServices.RunCoroutine(WaitOneSecondThenRetryEndActivity(activityRequest, activityEndedPromise));
        }

        System.Collections.Generic.IEnumerator<float> WaitOneSecondThenRetryEndActivity<T>(IActivityEndRequest activityRequest, IPromise<T> activityEndedPromise) where T : IActivityEndResponse
        {
            yield return _coroutineServices.WaitForSeconds(_apiRetryHelper.TimeOutDuration);
            SendEndActivity(activityRequest, activityEndedPromise);
        }

        private void OnActivityEnded<T>(IApiResponse<T> apiResponse, IActivityEndRequest activityRequest, IPromise<T> activityEndedPromise) where T : IActivityEndResponse
        {
            _logService.Info("Activity successfully ended.");

            if (ActivityEnded != null)
            {
                ActivityEnded(this, new ActivityEndedEventArgs(activityRequest, apiResponse.Payload));
            }

            // A successful cancel or EndFTUE leaves this false, so the buffer is kept here.
            if (_shouldClearLogsInEndActivity)
            {
                _analyticsEvents.Clear();
            }
            // Set back to true so that only the one end after a cancel or EndFTUE skips the
            // clearing.
            _shouldClearLogsInEndActivity = true;
            activityEndedPromise.Resolve(apiResponse.Payload);
        }

        private int _attemptsFlushAnalytics;

        /// <summary>
        ///   sends the client app cached analytics events that haven't been sent yet to the back end
        /// </summary>
        public IPromise FlushAnalyticsEvents(AnalyticsEventType eventType = AnalyticsEventType.Game)
        {
            // The promise is typed to IApiResponse internally but returned as a plain IPromise.
            IPromise<IApiResponse> promise = new Promise<IApiResponse>();
            _attemptsFlushAnalytics = 0;
            SendFlushAnalytics(eventType, promise);
            return promise;
        }

        private void SendFlushAnalytics(AnalyticsEventType eventType, IPromise<IApiResponse> promise)
        {
            
            //events that have not yet been sent, managed by caller
            AnalyticsPayload analyticsPayload = _analyticsService.CreatePayloadWithEvents(_analyticsEvents, eventType);
            // The payload is rebuilt from the current buffer on every attempt, so events added
            // between retries are sent too. Flushing never clears the buffer.
            ReadingEventLogRequest eventLogRequest = new ReadingEventLogRequest(analyticsPayload);
            ApiRequest apiRequest = new ApiRequest(_eventLogKey, HttpMethod.Post);

            apiRequest.Arguments.Add(eventLogRequest);
            _attemptsFlushAnalytics += 1;
            // Same retry pattern as the activity calls, using the flush counter.
            if (_attemptsFlushAnalytics <= _apiRetryHelper.MaxAttempts && _apiRetryHelper.Enabled)
            {
                _apiService.Request<IApiResponse>(apiRequest)
                .Then((r) =>
                {
                    FlushAnalyticsResponseSuccess(r);
                    promise.Resolve(r);
                })
                .Catch((exception) =>
                {
                    OnFlushAnalyticsFailRetry(exception, eventType, promise);
                    return;
                });
            }
            else
            {
                _apiService.Request<IApiResponse>(apiRequest)
                .Then((r) =>
                {
                    FlushAnalyticsResponseSuccess(r);
                    promise.Resolve(r);
                })
                .Catch((exception) =>
                {
                    OnActivityRequestFailure(exception, _eventLogErrorFormat, promise);
                    return;
                });

            }
        }

        private void OnFlushAnalyticsFailRetry(Exception exception, AnalyticsEventType eventType, IPromise<IApiResponse> promise)
        {
            string error = "Flush Analytics attempt " + _attemptsFlushAnalytics + " out of " + _apiRetryHelper.MaxAttempts + " failed.  Exception = "
                + exception.Message + ". Retrying.";
            _logService.Fatal(error);

            ReportError(ErrorSeverity.ERROR, error, "", null);

            _coroutineServices.RunCoroutine(WaitOneSecondThenRetryFlushAnalytics(eventType, promise));
        }

        System.Collections.Generic.IEnumerator<float> WaitOneSecondThenRetryFlushAnalytics(AnalyticsEventType eventType, IPromise<IApiResponse> promise)
        {
            // Retries keep the same event type and outer promise; the counter is not reset.
            yield return _coroutineServices.WaitForSeconds(_apiRetryHelper.TimeOutDuration);
            SendFlushAnalytics(eventType, promise);
        }

        private void FlushAnalyticsResponseSuccess(IApiResponse apiResponse)
        {
            _logService.Info("Flush Analytics successful.");
        }
        /// <summary>
        /// In Mastery Reading, EndFTUE is used when a student clicks play button, which means
        /// the CID and activityIDs of this level will be the same.
        /// </summary>
        public IPromise<T> EndFTUE<T>(ReadingActivityEndRequest activityRequest) where T : IActivityEndResponse
        {
            // Makes the next successful end keep the analytics buffer.
            _shouldClearLogsInEndActivity = false;
            // Goes straight to the interface overload, so no analytics or BI payload is attached
            // to this end request.
            return EndActivity<T>((IActivityEndRequest)activityRequest); 
        }

        private void OnActivityRequestFailure(Exception exception, string errorMessageFormat, IPromise activityStartedPromise)
        {
            // Any final failure, whether of start, cancel, end or flush, restores clearing for the
            // next successful end.
            _shouldClearLogsInEndActivity = true;
            _logService.FatalFormat(errorMessageFormat, exception);

            // ReportError receives the format string itself, while the log line above has the
            // exception filled in.
            ReportError(ErrorSeverity.ERROR, errorMessageFormat, "", null);

            // The parameter's name does not limit it: this fails whichever promise is passed in,
            // whether start, cancel, end or flush.
            activityStartedPromise.Fail(exception);
        }

        #region IActivityService Implementation
        IPromise IActivityService.SetData<T>(IActivitySetDataRequest<T> request)
        {
            // This and the checkpoint methods below make no server call and return an already
            // resolved promise holding default(T).
            return PromiseUtilities.Resolved<T>(default(T));
        }

        IPromise<T> IActivityService.StartCheckpoint<T>(ICheckpointStartRequest request)
        {
            return PromiseUtilities.Resolved<T>(default(T));
        }

        IPromise<T> IActivityService.EndCheckpoint<T>(ICheckpointEndRequest request)
        {
            return PromiseUtilities.Resolved<T>(default(T));
        }

        /// <summary>
        /// Interaction events are ignored; analytics go through AddAnalyticsEvent instead.
        /// </summary>
        void IActivityService.AddInteractionEvent<T>(T eventPayload)
        {
            //nothing
        }
        #endregion IActivityService Implementation

        /// <summary>
        ///  method for the child application to call that removes all cached logs
        /// </summary>
        public void ClearAnalytics()
        {
            // Clears the list in place, so a later cancel, end or flush finds no events until new
            // ones are added.
            _analyticsEvents.Clear();
        }

        /// <summary>
        /// method for the child application to call when trying to add an analytics event to be sent to the back end
        /// </summary>
        public void AddAnalyticsEvent(IAnalyticsEvent eventPayload)
        {
            // Skips the event when it is null or when no analytics service was injected, since the
            // timestamp comes from that service.
            if (_analyticsService != null && eventPayload != null)
            {
                //Add time to the analytics payload
                eventPayload.Time = _analyticsService.GetLocalUtcTimestampAsMilliseconds();
                
                // The event's Time is overwritten with the local UTC timestamp in milliseconds
                // just before it is serialized for the log.
                _logService.InfoFormat("Added Analytics Event: {0}", _jsonService.Serialize(eventPayload));
                _analyticsEvents.Add(eventPayload);
            }
        }

        /// <summary>
        /// Static and public, so other code can write the latest response text here;
        /// ParseLastWebResponse reads it and then empties it.
        /// </summary>
        public static string LastWebResponse = "";
        /// <summary>
        /// Keeps the last token found, so error reports go on carrying it until a newer response
        /// supplies a different one.
        /// </summary>
        private string _lastAPITokenResponse = "";

        /// <summary>
        /// log an error out to the back end when there's a problem
        /// </summary>
        /// <param name="severity">is this a debugging (<code>ErrorSeverity.DEBUG</code>), warning (<code>ErrorSeverity.WARN</code>) or error log (<code>ErrorSeverity.ERROR</code>)</param>
        /// <param name="message">a text message to identify what the issue is</param>
        /// <param name="code">optional numeric code to identify the error</param>
        /// <param name="tags">optional list of words to associate with this error log to help understand what happened</param>
        public IPromise<IApiResponse> ReportError(ErrorSeverity severity, string message, string code = "", List<string> tags = null)
        {
            // Pulls any request token out of the last web response before the error payload is
            // built.
            ParseLastWebResponse();

            ApiRequest apiRequest = new ApiRequest(_errorLogKey, HttpMethod.Post);
            apiRequest.Arguments.Add(new ReadingErrorLogRequest { 
                ErrorLogPayload = new ErrorLogPayload(severity, message,_lastAPITokenResponse, code, tags) 
            });

            // Each retry handler also calls this, so every failed attempt sends its own error
            // report.
            return _apiService.Request<IApiResponse>(apiRequest)
                .Then(ReportErrorResponseSuccess)
                .Catch(exception =>
                {
                    OnReportErrorFailed(exception, _errorLogErrorFormat);
                });
        }

        /// <summary>
        /// Empty, so a failed error report is neither logged nor passed on by this class.
        /// </summary>
        private void OnReportErrorFailed(Exception exception, string errorString)
        {
        }

        private void ReportErrorResponseSuccess(IApiResponse apiResponse)
        {
            _logService.Info("Report error successful.");
        }

        private void ParseLastWebResponse()
        {
            // The substring check avoids deserializing responses that cannot hold a token. Empty
            // or null text is skipped.
            if (!string.IsNullOrEmpty(LastWebResponse) && LastWebResponse.Contains(_responseTokenKey))
            {
                var jsonResponse = _jsonService.Deserialize(LastWebResponse);
                if (jsonResponse != null)
                {
                    // The token is looked for under the "payload" object first, and only at the
                    // root when that object is absent.
                    var jsonPayload = jsonResponse.GetValue<IDynamicObject>("payload");
                    if (jsonPayload != null)
                    {
                        var requestToken = jsonPayload.GetValue<string>(_responseTokenKey);
                        if (!string.IsNullOrEmpty(requestToken))
                        {
                            _lastAPITokenResponse = requestToken;
                        }
                    }
                    else
                    {
                        //If "payload" key does not exist, search for request token on the root of the json object
                        var requestToken = jsonResponse.GetValue<string>(_responseTokenKey);
                        if (!string.IsNullOrEmpty(requestToken))
                        {
                            _lastAPITokenResponse = requestToken;
                        }
                    }
                }
            }
            // Always emptied, whether or not a token was found, so each stored response is parsed
            // at most once.
            LastWebResponse = "";
        }
    }
}
