/*
 * Login result: the user's UUID, account type and a token string.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
	public class AccountLoginResponse : IAccountLoginResponse {
		public string UserUuid { get; set; }
		public string Token { get; set; }
		public string UserAccountType { get; set; }
	}
}
