/*
 * Service contract for linking request types to handlers, getting a handler for a request as a
 * promise, and reporting handled requests.
 */
using CYDAVIK.FeatureServices.V1.Events;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.FeatureServices.V1.Interfaces
{
    public interface IFeatureService
    {
        event FeatureRequestHandled FeatureHandled;

        bool ShouldLog { get; set; }
        void Link<TRequest, THandler>()
            where TRequest : IFeatureRequest
            where THandler : IFeatureHandler<TRequest>;

        IPromise<IFeatureHandler> Request(IFeatureRequest featureRequest);
    }
}
