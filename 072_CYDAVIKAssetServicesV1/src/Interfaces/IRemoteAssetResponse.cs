/*
 * A remote download result: the typed asset plus its error text.
 */
namespace CYDAVIK.AssetServices.V1.Interfaces
{
    public interface IRemoteAssetResponse<T>
    {
        T Asset { get; }

        string Error { get; }
    }
}
