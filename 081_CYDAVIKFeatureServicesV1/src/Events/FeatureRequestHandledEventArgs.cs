/*
 * Event data pairing a handled request with the type of its handler and a promise for the handler
 * instance; the constructor sets all three properties, but each stays publicly writable.
 */
using System;
using CYDAVIK.FeatureServices.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.FeatureServices.V1.Events
{
    public class FeatureRequestHandledEventArgs : EventArgs
    {
        public IFeatureRequest FeatureRequest { get; set; }
        public Type HandlerType { get; set; }
        public IPromise<IFeatureHandler> HandlerPromise { get; set; }

        public FeatureRequestHandledEventArgs(IFeatureRequest featureRequest,
            Type handlerType,
            IPromise<IFeatureHandler> handlerPromise)
        {
            this.FeatureRequest = featureRequest;
            this.HandlerType = handlerType;
            this.HandlerPromise = handlerPromise;
        }
    }
}
