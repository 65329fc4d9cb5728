/*
 * Sub-account logout result, holding only a token string.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
	public class SubAccountLogoutResponse : ISubAccountLogoutResponse
	{
		public string Token { get; set; }
	}
}
