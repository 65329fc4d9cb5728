/*
 * Account payload holding the user's UUID and account type.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
	public class AccountInfo : IAccountInfo
	{
		public string UserUuid { get; set; }
		public string UserAccountType { get; set; }
	}
}
