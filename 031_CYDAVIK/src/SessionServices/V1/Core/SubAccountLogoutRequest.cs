/*
 * Data holder for the reason given when a sub-account logs out.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
	public class SubAccountLogoutRequest: ISubAccountLogoutRequest
	{
		public string Reason { get; set; }
	}
}
