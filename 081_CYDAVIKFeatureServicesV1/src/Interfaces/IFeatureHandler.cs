/*
 * Handler contracts: any request can be passed to the untyped interface, and the generic interface
 * adds an overload for one request type.
 */
using CYDAVIK.FeatureServices.V1.Events;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.FeatureServices.V1.Interfaces
{
    public interface IFeatureHandler
    {
        event FeatureCompleted FeatureCompletedHandler;

        IPromise Handle(IFeatureRequest featureRequest);

        IPromise Dispose();
    }

    /// <summary>
    /// Handle returns a promise instead of a result, so callers get the outcome through the
    /// promise.
    /// </summary>
    public interface IFeatureHandler<TRequest> : IFeatureHandler where TRequest : IFeatureRequest
    {
        IPromise Handle(TRequest featureRequest);
    }
}
