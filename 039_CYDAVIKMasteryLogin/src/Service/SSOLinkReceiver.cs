/*
 * Turns an SSO deep link into a login attempt. FromDeepLinkString pulls the token, provider,
 * profile and code query parameters out of the URL with UrlUtilities. SsoLoginService then fires
 * the logout callback if a session already exists, and dispatches on the provider name to either
 * the homeschool token check or the code-based SSO call. On success, either path records the
 * provider in PlayerPrefs and fires ILoginService's login-success callback, so listeners see an
 * SSO login the same way as a login from the form.
 */
using CYDAVIK.MasteryLogin.LoginAPI;
using CYDAVIK.MasteryAnalyticsService.Application;

using CYDAVIK.MasteryUserSession.Interfaces;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.MasteryLogin.Service
{
    public struct ThirdPartyLoginLink
    {
        public string Token;
        public string Provider;
        public string ProfileId;
        public string ProfileName;
        public string Code;

        public static ThirdPartyLoginLink FromDeepLinkString(string link)
        {
            if (string.IsNullOrEmpty(link))
                return default;

            var uri = new Uri(link);
            var queryItems = UrlUtilities.ParseQueryString(uri.Query);

            queryItems.TryGetValue("token", out var token);
            queryItems.TryGetValue("provider", out var provider);
            queryItems.TryGetValue("profile_uuid", out var profileId);
            queryItems.TryGetValue("profile_name", out var profileName);
            queryItems.TryGetValue("code", out var code);

            return new ThirdPartyLoginLink
            {
                Token = token,
                Provider = provider,
                ProfileId = profileId,
                ProfileName = profileName,
                Code = code
            };
        }
    }

    public class SsoLoginService
    {
        private LoginAPIProcessor _loginAPIProcessor;
        private IMasteryApplicationAnalyticsService _masteryApplicationAnalyticsService;

        private ILoginService _loginService;
        private IUserSessionService _userSessionService;
        private Dictionary<string, Func<ThirdPartyLoginLink, UniTask>> _providerToActionMap;
        
        public SsoLoginService(LoginAPIProcessor processor, ILoginService loginService, IUserSessionService userSessionService, IMasteryApplicationAnalyticsService analytics)
        {
            _loginAPIProcessor = processor;
            _loginService = loginService;
            _userSessionService = userSessionService;
            _masteryApplicationAnalyticsService = analytics;
            InitializeProviderActionMap();
        }

        private void InitializeProviderActionMap()
        {
            // Keys are matched case-sensitively against the provider parameter, so "Clever" finds
            // no entry; clever and classlink share the code-based flow.
            _providerToActionMap = new Dictionary<string, Func<ThirdPartyLoginLink, UniTask>>
                {
                    { "homeschool", DoHomeschoolLogin },
                    { "clever", DoThirdPartyLogin },
                    { "classlink", DoThirdPartyLogin },
                };
        }

        private async UniTask DoHomeschoolLogin(ThirdPartyLoginLink link)
        {
            // Sends the link's token, profile name and profile id; on failure nothing is saved and
            // no callback fires.
            var result = await _loginService.VerifyHomeschoolToken(link.Token, link.ProfileName, link.ProfileId);
            if(result.succeeded)
            {
                SaveProviderInPrefs(link.Provider);
                _loginService.TriggerLoginSuccess();
            }
        }

        private async UniTask DoThirdPartyLogin(ThirdPartyLoginLink link)
        {
            // Throws when the code is missing; since this is an async method, the exception is
            // carried by the returned UniTask rather than thrown into SsoAttemptLogin.
            if (string.IsNullOrEmpty(link.Code))
                throw new Exception("Code not provided for SSO login");

            var result = await _loginAPIProcessor.SSOLogin(link.Provider, link.Code);
            if (result.succeeded)
            {
                SaveProviderInPrefs(link.Provider);
                _loginService.TriggerLoginSuccess();
            }
        }

        /// <summary>
        /// Returns false only when the link carries no provider; true means a provider was present,
        /// even if it matched no entry. The action is started without being awaited, so this
        /// returns before the login request finishes.
        /// </summary>
        public bool SsoAttemptLogin(string deeplink)
        {
            var link = ThirdPartyLoginLink.FromDeepLinkString(deeplink);

            if (string.IsNullOrEmpty(link.Provider))
                return false;

            // An existing session fires the logout callback before the new login starts, and it
            // does so even when the provider turns out to match no entry.
            if (_userSessionService.GetUserSession() != null)
            {
                _loginService.TriggerLogoutSuccess();
            }

            if (_providerToActionMap.TryGetValue(link.Provider, out var action))
            {
                action(link);
            }

            return true;
        }

        private void SaveProviderInPrefs(string provider)
        {
            // Save writes the value out immediately rather than waiting for a normal application
            // quit.
            PlayerPrefs.SetString("provider", provider);
            PlayerPrefs.Save();
        }
    }

    public class UrlUtilities
    {
        private const string URLComponentSplitKey = "&";
        private const string ComponentPairSplitKey = "=";

        internal static Dictionary<string, string> ParseQueryString(string query)
        {
            var result = new Dictionary<string, string>();
            // Example: "?a=1&&b" loses its leading "?", the empty piece between "&&" is dropped,
            // and the result is {a: "1", b: ""}. A repeated key keeps its last value, and no
            // percent-decoding is done.
            string[] components = query.TrimStart(new char[] { '?' }).Split(new string[] { URLComponentSplitKey }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var component in components)
            {
                // Only the first "=" separates key from value, so "a=" and "a" both map to empty,
                // and "a=b=c" maps "a" to "b=c".
                string[] pair = component.Split(new string[] { ComponentPairSplitKey }, 2, StringSplitOptions.None);

                if (pair.Length == 2)
                {
                    result[pair[0].Trim()] = pair[1].Trim();
                }
                else
                {
                    result[pair[0].Trim()] = string.Empty;
                }
            }
            return result;
        }
    }
}
