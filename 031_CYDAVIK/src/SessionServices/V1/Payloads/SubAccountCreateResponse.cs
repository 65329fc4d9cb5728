/*
 * Result of creating a sub-account, holding only its user UUID.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
	public class SubAccountCreateResponse : ISubAccountCreateResponse
	{
		public string SubaccountUserUuid { get; set; }
	}
}
