/*
 * Extends IActivityService for reading activities. It covers start, end and cancel requests plus
 * separate FTUE start and end, each resolving with a response type the caller picks. Analytics
 * events can be added, cleared or flushed, and errors can be reported to the API.
 */
using System;
using CYDAVIK.ActivityServices.V1.Events;
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Analytics.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using ErrorSeverity = CYDAVIK.Mastery.Reading.Activities.Payloads.ErrorSeverity;
using CYDAVIK.Mastery.Reading.Analytics.Payloads;
namespace CYDAVIK.Mastery.Reading.Activities {
    public interface IReadingActivityService :
        IActivityService
    {
        #region Events
        /// <summary>
        /// Cancellation has its own pair of events: a request event using end-request args and a
        /// completed one using ended args.
        /// </summary>
        event EventHandler<ActivityEndRequestedEventArgs> ActivityCancelRequested;
        event EventHandler<ActivityEndedEventArgs> ActivityCancelled;

        #endregion

        void ClearAnalytics();
        void AddAnalyticsEvent(IAnalyticsEvent eventPayload);

        /// <summary>
        /// T is picked by the caller and only has to implement IActivityStartResponse, so the
        /// promise resolves as that concrete response type.
        /// </summary>
        IPromise<T> StartFTUE<T>(
            ReadingActivityStartRequest activityRequest)
            where T : IActivityStartResponse;

        IPromise<T> EndFTUE<T>(
            ReadingActivityEndRequest activityRequest)
            where T : IActivityEndResponse;

        IPromise<T> StartActivity<T>(
            ReadingActivityStartRequest activityRequest)
            where T : IActivityStartResponse;

        IPromise<T> CancelActivity<T>(
            ReadingActivityEndRequest activityRequest)
            where T : IActivityEndResponse;

        IPromise<T> EndActivity<T>(
            ReadingActivityEndRequest activityRequest)
            where T : IActivityEndResponse;

        /// <summary>
        /// eventType defaults to AnalyticsEventType.Game when omitted.
        /// </summary>
        IPromise FlushAnalyticsEvents(
            AnalyticsEventType eventType = AnalyticsEventType.Game);

        /// <summary>
        /// code defaults to an empty string and tags to null, so only severity and message are
        /// required; ErrorSeverity here is the Payloads enum named by the alias above.
        /// </summary>
        IPromise<IApiResponse> ReportError(
            ErrorSeverity severity,
            string message,
            string code = "",
            List<string> tags = null);
    }
}
