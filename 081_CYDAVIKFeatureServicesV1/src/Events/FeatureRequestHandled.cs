/*
 * Callback signature for the feature service's FeatureHandled event.
 */
using CYDAVIK.FeatureServices.V1.Interfaces;

namespace CYDAVIK.FeatureServices.V1.Events
{
    public delegate void FeatureRequestHandled(IFeatureService sender, FeatureRequestHandledEventArgs e);
}
