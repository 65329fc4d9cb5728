/*
 * Builds an ICDNRequest from a manifest path and an asset key.
 */
namespace CYDAVIK.CDNServices.V1.Interfaces {
    public interface ICDNRequestFactory {
        ICDNRequest Create(string manifestPath, string key);
    }
}
