/*
 * Registration request data; the constructor's email argument is stored as EmailAddress, alongside
 * username, password and platform, all settable afterwards.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
	public class AccountRegistrationRequest : IAccountRegistrationRequest
	{
		public string Username { get; set; }
		public string Password { get; set; }
		public string EmailAddress { get; set; }
		public string Platform { get; set; }

		public AccountRegistrationRequest (string username, string password, string email, string platform)
		{
			Username = username;
			Password = password;
			EmailAddress = email;
			Platform = platform;
		}
	}
}
