using UnityEngine.Networking;

namespace CYDAVIK.Core.ServiceClient
{
    /// <summary>
    /// Knows one server: where a request goes and how it carries the payload, and how its
    /// successful answer reads.
    /// </summary>
    public interface IServiceRequestHandler
    {
        UnityWebRequest CreateRequest(string endpoint, object payload);

        T ReadResponse<T>(UnityWebRequest request);
    }
}
