/*
 * Base for handlers bound to one request type: subclasses supply the typed Handle, Dispose and
 * completion event, and the untyped Handle forwards only requests whose runtime type matches.
 */
using System;
using CYDAVIK.FeatureServices.V1.Events;
using CYDAVIK.FeatureServices.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.FeatureServices.V1.Core
{
    public abstract class FeatureHandler<TRequest> : IFeatureHandler<TRequest> where TRequest : IFeatureRequest
    {
        public abstract event FeatureCompleted FeatureCompletedHandler;

        public abstract IPromise Dispose();

        public abstract IPromise Handle(TRequest featureRequest);

        public IPromise Handle(IFeatureRequest featureRequest)
        {
            if (featureRequest is TRequest)
            {
                var castedRequest = (TRequest)featureRequest;
                return Handle(castedRequest);
            }
            // A null request or one of another type fails the check and ends here.
            throw new ArgumentException();
        }
    }
}
