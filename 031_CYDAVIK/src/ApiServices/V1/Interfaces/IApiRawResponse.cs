/*
 * API response whose payload stays an untyped name-to-value dictionary rather than a typed object.
 */
using CYDAVIK.WebServices.V1.Interfaces;
using System.Collections.Generic;

namespace CYDAVIK.ApiServices.V1.Interfaces
{
    public interface IApiRawResponse : IApiResponse, IWebPayload
    {
        Dictionary<string, object> Payload { get; set; }
    }
}
