/*
 * Starts the reading game and the results scene through the feature service, then watches each
 * feature for failure. LoadFeature sends the request, and when the request succeeds it subscribes
 * to the handler's completion event. A failed load and a feature that later closes with an
 * exception are both logged as fatal and reported to the activity service as errors. The
 * completion callback unsubscribes itself on its first run, so each handler is observed for only
 * one completion.
 */
using CYDAVIK.FeatureServices.V1.Events;
using CYDAVIK.FeatureServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.Mastery.Reading.Activities.Payloads;
using CYDAVIK.Mastery.Reading.Features;
using CYDAVIK.Mastery.Reading.Games;
using CYDAVIK.Mastery.Reading.Results;
using System;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Features
{
    public class FeatureInvocationFacade : IFeatureInvocationFacade
    {
        [Inject]
        private IFeatureService _featureService;

        [Inject]
        private ILogService _logService;

        [Inject]
        private IReadingActivityService _activityService;


        public IPromise LoadGame(string activityId, string pretestSingleColorCIDOrEmpty)
        {
            return LoadFeature(new GameFeatureRequest(activityId, "ReadingGame",pretestSingleColorCIDOrEmpty));
        }
        
        public IPromise LoadResultsScene(ReadingActivityStartResponse activityStartResponse)
        {
            return LoadFeature(new ResultSceneFeatureRequest("ReadingResultsScene", activityStartResponse, ResultSceneType.Mixed));
        }
        
        private IPromise<IFeatureHandler> LoadFeature(IFeatureRequest request)
        {
            // Callers get this same request promise, so they see success or failure no matter what
            // the logging callbacks attached here do.
            var promise = _featureService.Request(request);
            promise.Then(OnFeatureHandled)
                .Catch(OnFeatureFailure);
            return promise;
        }

        private void OnFeatureHandled(IFeatureHandler handler)
        {
            // Subscribing only after the request resolves means only features that actually loaded
            // are watched for completion.
            handler.FeatureCompletedHandler += OnFeatureCompleted;
        }

        private void OnFeatureFailure(Exception exception)
        {
            string error = "Failed to load feature: " + exception;
            _logService.Fatal(error);

            _activityService.ReportError(ErrorSeverity.ERROR, error, "");
        }

        private void OnFeatureCompleted(IFeatureHandler handler, FeatureCompletedEventArgs args)
        {
            // Unsubscribing first means this method runs at most once for each subscription.
            handler.FeatureCompletedHandler -= OnFeatureCompleted;

            // Only the EXCEPTION close type is acted on; every other close type is ignored.
            switch (args.CloseType)
            {
                case FeatureCloseType.EXCEPTION:
                    HandleFeatureException(args as FeatureExceptionEventArgs);
                    break;
            }
        }

        private void HandleFeatureException(FeatureExceptionEventArgs args)
        {
            // The as-cast above yields null when an EXCEPTION close carries args that are not
            // FeatureExceptionEventArgs; in that case nothing is logged or reported.
            if (args != null)
            {
                string error = "Feature exited with failure:\n" + args.Exception;
                _logService.Fatal(error);

                _activityService.ReportError(ErrorSeverity.ERROR, error, "");
            }
        }
    }
}
