/*
 * Callback signature for a feature handler reporting how its feature closed.
 */
using CYDAVIK.FeatureServices.V1.Interfaces;

namespace CYDAVIK.FeatureServices.V1.Events
{
    public delegate void FeatureCompleted(IFeatureHandler sender, FeatureCompletedEventArgs e);
}
