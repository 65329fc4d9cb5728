/*
 * Exception for a failed API call that keeps the raw web response and, when it can be read, the
 * server's error payload.
 */
using CYDAVIK.ApiServices.V1.Core;
using CYDAVIK.ApiServices.V1.Payloads;
using CYDAVIK.WebServices.V1.Interfaces;
using System;
namespace CYDAVIK.ApiServices.V1.Exceptions
{
    public class ApiRequestFailedException : Exception
    {
        public ApiErrorPayload Payload { get; set; }
        public IWebResponse WebResponse { get; set; }
        public ApiRequestFailedException(IWebResponse webResponse)
        {
            // If the conversion yields null, Payload stays null instead of throwing. No message is
            // passed to the base, so Message is the default.
            Payload = webResponse.As<ApiResponse<ApiErrorPayload>>()?.Payload;
            WebResponse = webResponse;
        }
    }
}
