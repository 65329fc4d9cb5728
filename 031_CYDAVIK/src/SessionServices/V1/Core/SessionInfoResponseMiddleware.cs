/*
 * Inspects each web response after an API call to keep session state current. Only responses whose
 * Success flag is set are read. The body is parsed as an API response, a replacement token is
 * cached when the API fails with the invalid-token code, and any AppSessionId present is copied to
 * the session info service.
 */
using System;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.ApiServices.V1.Payloads;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Interfaces;
using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
    public class SessionInfoResponseMiddleware : IApiResponseMiddleware
    {
        /// <summary>
        /// API error code meaning the sent token was rejected; a response with this code is
        /// expected to carry a new token.
        /// </summary>
        private const int _invalidTokenErrorCode = 210001;
        private ITokenCache _tokenCache;
        private ISessionInfoService _sessionInfoService;
        private ILogService _logService;

        public SessionInfoResponseMiddleware(ITokenCache tokenCache, ISessionInfoService sessionInfoService,
            ILogService logService)
        {
            _tokenCache = tokenCache;
            _sessionInfoService = sessionInfoService;
            _logService = logService;
        }

        public void Execute(IWebResponse webResponse)
        {
            if (webResponse != null && webResponse.Success)
            {
                try
                {
                    var apiResponse = webResponse.As<IApiResponse>();
                    if (apiResponse != null)
                    {
                        // The && short-circuits, so the body is parsed again as an error payload
                        // only when the API reports failure. A missing Payload or Error then
                        // throws, the exception is swallowed below, and the AppSessionId update is
                        // skipped.
                        if (!apiResponse.Success &&
                            webResponse.As<IApiResponse<ApiErrorPayload>>().Payload.Error.Code == _invalidTokenErrorCode)
                        {
                            if (!string.IsNullOrEmpty(apiResponse.Token))
                            {
                                _tokenCache.Store(new Token(apiResponse.Token));
                            }
                            else
                            {
                                _logService.FatalFormat(
                                    "SessionInfoResponseMiddleware expected a new token after api request failed with code {0}, but api response did not supply one.",
                                    _invalidTokenErrorCode);
                            }
                        }

                        // Copied whether the API call succeeded or not; an empty id leaves the
                        // previous one in place.
                        if (!string.IsNullOrEmpty(apiResponse.AppSessionId))
                        {
                            _sessionInfoService.AppSessionId = apiResponse.AppSessionId;
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
        }
    }
}
