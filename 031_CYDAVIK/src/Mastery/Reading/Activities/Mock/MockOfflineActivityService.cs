/*
 * Stands in for the activity service offline: every request resolves at once with fabricated data,
 * and no request leaves the process. Starting and ending an activity raise the four lifecycle
 * events after the returned promise is already resolved; checkpoints raise none. Interaction
 * events collect in a list until EndActivity hands them to the end request and clears the list, so
 * each log covers the events since the previous end.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.ActivityServices.V1.Events;
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.ActivityServices.V1.Payloads;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Activities.Mock
{
    public class MockOfflineActivityService : IActivityService
    {
        public event EventHandler<ActivityStartRequestedEventArgs> ActivityStartRequested;
        public event EventHandler<ActivityStartedEventArgs> ActivityStarted;
        public event EventHandler<ActivityEndRequestedEventArgs> ActivityEndRequested;
        public event EventHandler<ActivityEndedEventArgs> ActivityEnded;

        /// <summary>
        /// Buffer that AddInteractionEvent fills and EndActivity drains.
        /// </summary>
        private readonly List<IActivityInteractionEvent> _interactionEvents;

        public MockOfflineActivityService()
        {
            _interactionEvents = new List<IActivityInteractionEvent>();
            // No-op handlers let the events be raised without null checks even when nobody has
            // subscribed.
            ActivityStartRequested = (a, b) => { };
            ActivityStarted = (a, b) => { };
            ActivityEndRequested = (a, b) => { };
            ActivityEnded = (a, b) => { };
        }

        public IPromise<T> StartActivity<T>(IActivityStartRequest args) where T : IActivityStartResponse
        {
            // The id, label, name and info id all share one prefixed form, for example "CID-42"
            // for activity id 42.
            var activityId = "CID-" + args.ActivityId;

            IActivityInfo activityInfo = new ActivityInfo
            {
                Type = "Game",
                Label = activityId,
                Id = activityId,
                Name = activityId
            };

            // The instance id is the first four characters of the UTC short time string, so it
            // depends on culture and is not unique within a minute.
            IActivityStartResponse response = new ActivityStartResponse
            {
                ActivityInstanceId = DateTime.Now.ToUniversalTime().ToShortTimeString().Substring(0, 4),
                ActivityInfo = activityInfo
            };

            Promise<T> workflowPromise = new Promise<T>();
            // The cast succeeds only when T is a type that ActivityStartResponse is assignable to;
            // any other T throws InvalidCastException.
            workflowPromise.Resolve((T)response);

            // The events are raised after the promise is already resolved.
            ActivityStartRequested(this, new ActivityStartRequestedEventArgs(args));
            ActivityStarted(this, new ActivityStartedEventArgs(args, response));

            return workflowPromise;
        }

        public IPromise<T> EndActivity<T>(IActivityEndRequest request) where T : IActivityEndResponse
        {
            // The request gets a copy of the collected events, and the buffer is then cleared so
            // the next activity starts with an empty log.
            request.ActivityInstanceLog = new List<IActivityInteractionEvent>(_interactionEvents);
            _interactionEvents.Clear();

            IActivityEndResponse response = new ActivityEndResponse
            {
                RelatedActivities = new string[0]
            };

            Promise<T> workflowPromise = new Promise<T>();
            workflowPromise.Resolve((T)response);

            ActivityEndRequested(this, new ActivityEndRequestedEventArgs(request));
            ActivityEnded(this, new ActivityEndedEventArgs(request, response));

            return workflowPromise;
        }

        public IPromise<T> StartCheckpoint<T>(ICheckpointStartRequest request) where T : IActivityStartResponse
        {
            var activityId = "CID-" + request.ActivityId;

            IActivityInfo activityInfo = new ActivityInfo
            {
                Type = "Game",
                Label = activityId,
                Id = activityId,
                Name = activityId
            };

            IActivityStartResponse response = new ActivityStartResponse
            {
                ActivityInstanceId = DateTime.Now.ToShortTimeString().Substring(0, 4),
                ActivityInfo = activityInfo
            };

            Promise<T> workflowPromise = new Promise<T>();
            workflowPromise.Resolve((T)response);
            return workflowPromise;
        }

        public IPromise<T> EndCheckpoint<T>(ICheckpointEndRequest request) where T : IActivityEndResponse
        {
            IActivityEndResponse response = new ActivityEndResponse
            {
                RelatedActivities = new string[0]
            };

            Promise<T> workflowPromise = new Promise<T>();
            workflowPromise.Resolve((T)response);
            return workflowPromise;
        }

        public IPromise SetData<T>(IActivitySetDataRequest<T> request)
        {
            // The request is ignored, and an already-resolved promise is returned.
            return Promise.Resolved();
        }

        public void AddInteractionEvent<T>(T eventPayload)
        {
            var interactionEvent = new ActivityInteractionEvent<T>(eventPayload)
            {
                Timestamp = DateTime.Now.ToFileTimeUtc()
            };
            _interactionEvents.Add(interactionEvent);
        }
    }
}
