using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.WebServices.Interfaces.V1.Exceptions
{
	/// <summary>
	/// The request did not reach the server, or the server refused it; the message is what is known
	/// about why (the response text or the transport error).
	/// </summary>
	public class WebRequestFailedException : WebRequestException
	{
		public WebRequestFailedException(string message) : base(message)
		{
		}

		public WebRequestFailedException(IWebRequest request, IWebResponse response)
			: base("Web request to " + request.Uri + " failed: " + response.GetText())
		{
		}
	}
}
