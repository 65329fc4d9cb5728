/*
 * Thrown when a request gets no answer in time; the message defaults to "Request timeout".
 */
namespace CYDAVIK.WebServices.Interfaces.V1.Exceptions
{
	public class WebRequestTimeoutException : WebRequestException
	{
		public WebRequestTimeoutException() : base("Request timeout")
		{
		}

		public WebRequestTimeoutException(string message) : base(message)
		{
		}
	}
}
