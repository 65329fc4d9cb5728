/*
 * Request middleware that sets the User-Agent and three mastery-client headers from the app setup
 * on each request. The values are read anew on every call, so a client version loaded after this
 * middleware is registered still reaches later requests.
 */
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.App;

namespace CYDAVIK.Mastery.Reading.ApiServices
{
	public class ReadingRequestSignMiddleware : IApiRequestMiddleware
	{
		private readonly IAppSetup _appSetup;

		public ReadingRequestSignMiddleware(IAppSetup appSetup)
		{
			_appSetup = appSetup;
		}

		public void Execute(IApiRequest request)
		{
			request.Headers["User-Agent"] = _appSetup.GetUserAgent();
			request.Headers["mastery-client-application"] = _appSetup.GetMasteryApplicationName();
			request.Headers["mastery-client-version"] = _appSetup.GetMasteryClientVersion();
			request.Headers["mastery-client-platform"] = _appSetup.GetPlatform();
		}
	}
}
