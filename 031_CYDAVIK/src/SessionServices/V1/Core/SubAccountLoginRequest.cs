/*
 * Data holder pairing a sub-account's UserUuid with its password.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
	public class SubAccountLoginRequest : ISubAccountLoginRequest
	{
		public string UserUuid { get; set; }
		public string Password { get; set; }
	}
}
