/*
 * API response that adds a payload of type T to the base fields.
 */
using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Interfaces
{
    public interface IApiResponse<T> : IApiResponse, IWebPayload
    {
        T Payload { get; set; }
    }
}
