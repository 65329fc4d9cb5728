/*
 * Data sent to end an activity instance: its id, activity-specific data and interaction log.
 */
using System.Collections.Generic;

namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivityEndRequest
	{
		string ActivityInstanceId { get; set; }
		string ActivitySpecificData { get; set; }
		List<IActivityInteractionEvent> ActivityInstanceLog { get; set; }
	}
}
