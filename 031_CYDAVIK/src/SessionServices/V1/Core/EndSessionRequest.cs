/*
 * Request to end a session, carrying only a reason string.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace  CYDAVIK.SessionServices.V1.Core
{
    public class EndSessionRequest : IEndSessionRequest
    {
        public string Reason { get; set; }
    }
}
