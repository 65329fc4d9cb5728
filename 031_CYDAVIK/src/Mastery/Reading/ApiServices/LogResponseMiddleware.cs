/*
 * Response middleware that logs each received response's status code, full URI and body text as
 * one Info entry. It then stores the body text in the static
 * ReadingActivityService.LastWebResponse, replacing whatever the previous response had left there.
 */
using System.Text;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Activities;
using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.ApiServices
{
	public class LogResponseMiddleware : IApiResponseMiddleware
	{
		private readonly ILogService _logService;

		public LogResponseMiddleware(ILogService logService)
		{
			_logService = logService;
		}

		public void Execute(IWebResponse webResponse)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("[API] Response received...");
			sb.Append("Status code: "); sb.AppendLine(webResponse.StatusCode.ToString());
			sb.Append("Full URI: "); sb.AppendLine(webResponse.Uri.ToString());
			sb.Append("Response body: "); sb.AppendLine(webResponse.GetText());
			_logService.Info(sb.ToString());

            ReadingActivityService.LastWebResponse = webResponse.GetText();
		}
	}
}
