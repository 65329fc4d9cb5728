/*
 * Resume-session result with no members beyond AccountInfo's UUID and type.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Payloads
{
	public class ResumeSessionResponse : AccountInfo, IResumeSessionResponse
	{
	}
}
