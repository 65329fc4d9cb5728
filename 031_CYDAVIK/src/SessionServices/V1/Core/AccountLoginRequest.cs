/*
 * Login request data: username, password and platform, filled by the constructor but still
 * settable afterwards.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
	public class AccountLoginRequest : IAccountLoginRequest
	{
		public string Username { get; set; }
		public string Password { get; set; }
		public string Platform { get; set; }

		public AccountLoginRequest (string username, string password, string platform)
		{
			Username = username;
			Password = password;
			Platform = platform;
		}
	}
}
