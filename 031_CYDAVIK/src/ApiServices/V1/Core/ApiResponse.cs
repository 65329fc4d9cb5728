/*
 * Reply shape without a payload: success flag, session token and app session id.
 */
using CYDAVIK.ApiServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Core
{
    public class ApiResponse : IApiResponse
    {
        public bool Success { get; set; }
        public string Token { get; set; }
        public string AppSessionId { get; set; }
    }
}
