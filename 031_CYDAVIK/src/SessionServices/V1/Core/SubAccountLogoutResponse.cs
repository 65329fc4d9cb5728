/*
 * Data holder for the token returned when a sub-account logs out.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
	public class SubAccountLogoutResponse : ISubAccountLogoutResponse
	{
		public string Token { get; set; }
	}
}
