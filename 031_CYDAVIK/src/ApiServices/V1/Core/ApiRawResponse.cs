/*
 * Settable shape of an API reply: a success flag, session token, app session id and an untyped
 * key-value payload.
 */
using CYDAVIK.ApiServices.V1.Interfaces;
using System.Collections.Generic;

namespace CYDAVIK.ApiServices.V1.Core
{
    public class ApiRawResponse : IApiRawResponse
    {
        public bool Success { get; set; }
        public string Token { get; set; }
        public string AppSessionId { get; set; }
        public Dictionary<string, object> Payload { get; set; }
    }
}
