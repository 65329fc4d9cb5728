/*
 * Holds the app session id, which SessionInfoResponseMiddleware overwrites from API responses.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
    public class SessionInfoService : ISessionInfoService
    {
        public string AppSessionId { get; set; }
    }
}
