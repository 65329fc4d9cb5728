/*
 * Sub-account listing: info objects keyed by string, plus a limit that stays null when none is
 * supplied.
 */
using System.Collections.Generic;
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
	public class SubAccountEnumeratePayload : ISubAccountEnumeratePayload
	{
		public Dictionary<string, ISubAccountInfo> Subaccounts { get; set; }
		public int? SubaccountLimit { get; set; }
	}
}
