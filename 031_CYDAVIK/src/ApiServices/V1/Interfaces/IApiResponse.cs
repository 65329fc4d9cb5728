/*
 * Base API response: a success flag plus token and app session id strings.
 */
using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Interfaces
{
    public interface IApiResponse : IWebPayload
    {
        bool Success { get; set; }
        string Token { get; set; }
        string AppSessionId { get; set; }
    }
}
