/*
 * Ending result that extends reward info with completion status, related activity ids and user
 * activity info keyed by string.
 */
using System.Collections.Generic;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;

namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivityEndResponse : IActivityRewardInfo
	{
		bool? Completed { get; set; }
		string[] RelatedActivities { get; }
		Dictionary<string, IUserActivityInfo> UserActivityInfo { get; }
	}
}
