/*
 * Empty marker interface that feature request types implement.
 */
namespace CYDAVIK.FeatureServices.V1.Interfaces
{
    public interface IFeatureRequest
    {
    }
}
