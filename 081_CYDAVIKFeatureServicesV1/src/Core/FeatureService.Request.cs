using System;
using CYDAVIK.FeatureServices.V1.Events;
using CYDAVIK.FeatureServices.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.FeatureServices.V1.Core
{
    public partial class FeatureService
    {
        /// <summary>
        /// Resolves the handler linked to the request's type and hands it the request; the promise
        /// resolves with the handler once it has handled the request.
        /// </summary>
        public IPromise<IFeatureHandler> Request(IFeatureRequest featureRequest)
        {
            var promise = new Promise<IFeatureHandler>();
            if (!_container.HasBindingForCategory<IFeatureHandler>(featureRequest.GetType()))
            {
                promise.Fail(new InvalidOperationException("FeatureService: No handler linked for " + featureRequest.GetType().Name));
                return promise;
            }

            var handler = _container.ResolveWithCategory<IFeatureHandler>(featureRequest.GetType());
            FeatureHandled?.Invoke(this, new FeatureRequestHandledEventArgs(featureRequest, handler.GetType(), promise));
            var handlePromise = handler.Handle(featureRequest);
            handlePromise.Then(() => promise.Resolve(handler)).Catch(promise.Fail);
            promise.CancelRequested += (sender, args) => { handlePromise.RequestCancel(); };
            return promise;
        }
    }
}
