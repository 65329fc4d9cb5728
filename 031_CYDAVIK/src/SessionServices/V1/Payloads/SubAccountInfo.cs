/*
 * One sub-account's type, name and user UUID, and whether a password protects it.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
	public class SubAccountInfo : ISubAccountInfo
	{
		public string AccountType { get; set; }
		public string Name { get; set; }
		public string UserUuid { get; set; }
		public bool IsPasswordProtected { get; set; }
	}
}
