/*
 * Sub-account login result holding a token and the account type.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
    public class SubAccountLoginResponse : ISubAccountLoginResponse
    {
        public string Token { get; set; }
        public string UserAccountType { get; set; }
    }
}
