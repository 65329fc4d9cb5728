/*
 * Copies the cached token's value into the "token" field of the API request passed to Execute, and
 * leaves the request unchanged when the cache is empty.
 */
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
	public class SessionSignRequestMiddleware : IApiRequestMiddleware
	{
		const string _tokenFieldKey = "token";

		ITokenCache _tokenCache;
		ISessionInfoService _sessionInfoService;

		public SessionSignRequestMiddleware(ITokenCache tokenCache, ISessionInfoService sessionInfoService)
		{
			_tokenCache = tokenCache;
			_sessionInfoService = sessionInfoService;
		}

		public void Execute(IApiRequest request)
		{
			if (_tokenCache.HasToken())
			{
				// Assigning through the indexer replaces any token field already set.
				request.Fields[_tokenFieldKey] = _tokenCache.Get().Value;
			}
		}
	}
}
