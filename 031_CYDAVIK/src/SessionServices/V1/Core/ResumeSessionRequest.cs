/*
 * Request to resume a session, carrying only its resume type.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
	public class ResumeSessionRequest : IResumeSessionRequest
	{
		public string ResumeType { get; set; }
	}
}
