/*
 * Request carrying a single password to validate, set by the constructor.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
	public class AccountValidatePasswordRequest : IAccountValidatePasswordRequest
	{
		public string Password { get; set; }

		public AccountValidatePasswordRequest (string password)
		{
			Password = password;
		}
	}
}
