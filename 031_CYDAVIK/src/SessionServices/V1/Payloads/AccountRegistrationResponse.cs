/*
 * Registration result carrying the account's UUID, account type and token.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
	public class AccountRegistrationResponse : IAccountRegistrationResponse {
		public string UserUuid { get; set; }
		public string Token { get; set; }
		public string UserAccountType { get; set; }
	}
}
