/*
 * Request middleware that builds one multi-line Info log entry for each outgoing API request. The
 * entry lists the endpoint key, then every header and every field as "key: value". Values whose
 * key looks sensitive are replaced before logging, so credentials put into headers or fields by
 * other middlewares do not reach the log.
 */
using System.Text;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.ApiServices
{
	public class LogRequestMiddleware : IApiRequestMiddleware
	{
		private readonly ILogService _logService;

		public LogRequestMiddleware(ILogService logService)
		{
			_logService = logService;
		}

		public void Execute(IApiRequest request)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("[API] Request sent... (Note that the final request often contains other fields not listed below)");
			sb.Append("Endpoint key: "); sb.AppendLine(request.EndpointKey);

			sb.AppendLine("Headers (on next line and onwards):");
			foreach(var header in request.Headers)
			{
				sb.AppendLine(header.Key + ": " + MaskIfSensitive(header.Key, header.Value));
			}

			sb.AppendLine("Fields (on next line and onwards):");
			foreach (var field in request.Fields)
			{
				sb.AppendLine(field.Key + ": " + MaskIfSensitive(field.Key, field.Value));
			}

			_logService.Info(sb.ToString());
		}

		/// <summary>
		/// Matches by substring on the lower-cased key. For example, "Authorization" contains
		/// "auth" and "X-Signature" contains "sign", so both become "***". A null or empty key
		/// returns the value unchanged.
		/// </summary>
		private static string MaskIfSensitive(string key, string value)
		{
			if (string.IsNullOrEmpty(key))
			{
				return value;
			}

			string lowerKey = key.ToLowerInvariant();
			if (lowerKey.Contains("token") || lowerKey.Contains("auth") || lowerKey.Contains("cookie") ||
			    lowerKey.Contains("secret") || lowerKey.Contains("password") || lowerKey.Contains("sign"))
			{
				return "***";
			}
			return value;
		}
	}
}
