/*
 * Picks a deep-link source based on the running platform, subscribes to it, and forwards each
 * received link to SsoLoginService.SsoAttemptLogin. The constructor chooses the strategy, builds
 * the route table and then runs the matching setup action. The chosen mode is kept so that Dispose
 * removes the same handler it added. Both receivers store the link in DeepLink before routing, and
 * the single route reads that property rather than its argument, so that order matters. Mobile,
 * WebGL and UWP use Unity's deepLinkActivated event, desktop players and editors use the
 * UniversalDeepLinking plugin, and any other platform gets no subscription.
 */
using CYDAVIK.MasteryLogin.Service;
using ImaginationOverflow.UniversalDeepLinking;
using System;
using System.Collections.Generic;
using LinkActivation = ImaginationOverflow.UniversalDeepLinking.LinkActivation;
using UnityEngine;

namespace CYDAVIK.MasteryLogin.Service
{
    /// <summary>
    /// Wraps one string handler; ExecuteRouteAction does nothing while RouteAction is null.
    /// </summary>
    public struct DeepLinkRoute : IRoute
    {
        public Action<string> RouteAction;

        public DeepLinkRoute(Action<string> routeAction)
        {
            RouteAction = routeAction;
        }
        
        public void ExecuteRouteAction(string deepLink)
        {
            RouteAction?.Invoke(deepLink);
        }
    }

    public class DeepLinkReceiver : IDisposable
    {
        private enum StrategyMode
        {
            UnityStrategy,
            UniversalDeepLinkingStrategy,
            UnsupportedStrategy
        }

        /// <summary>
        /// Last link seen: under the Unity strategy it starts as the launch URL and is then
        /// replaced by each activated link; under the other strategies it stays empty until a link
        /// arrives.
        /// </summary>
        public string DeepLink { get; private set; } = "";

        private StrategyMode _mode;

        private Dictionary<string, DeepLinkRoute> _routes;
        private SsoLoginService _ssoLoginService;

        public DeepLinkReceiver(SsoLoginService ssoLoginService)
        {
            _ssoLoginService = ssoLoginService;
            // Routes are built before setup subscribes any handler, so HandleRoute never finds
            // _routes null.
            StrategyMode mode = SelectStrategyMode(Application.platform);
            _mode = mode;

            SetupRoutes(mode);
            ApplySetupStrategy(mode).Invoke();
        }

        private Action ApplySetupStrategy(StrategyMode mode)
        {
            // Returns the setup as a delegate for the constructor to invoke; any value outside the
            // three named modes falls back to the no-op setup.
            return mode switch
            {
                StrategyMode.UnityStrategy => UnityDeepLinkSetup,
                StrategyMode.UniversalDeepLinkingStrategy => UniversalDeepLinkingSetup,
                StrategyMode.UnsupportedStrategy => UnsupportedSetup,
                _ => UnsupportedSetup,
            };
        }

        private void SetupRoutes(StrategyMode mode)
        {
            // The only key is "any", which HandleRoute always looks up. The lambda ignores url and
            // passes DeepLink instead, which each receiver assigns just before routing, so both
            // hold the same string.
            _routes = new Dictionary<string, DeepLinkRoute>
            {
                { "any", new DeepLinkRoute((url) => _ssoLoginService.SsoAttemptLogin(DeepLink)) }
            };

        }

        /// <summary>
        /// Any platform not listed here maps to UnsupportedStrategy, which subscribes to nothing.
        /// </summary>
        private static StrategyMode SelectStrategyMode(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                case RuntimePlatform.WebGLPlayer:
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerARM:
                    return StrategyMode.UnityStrategy;
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return StrategyMode.UniversalDeepLinkingStrategy;
                default:
                    return StrategyMode.UnsupportedStrategy;
            }
        }

        private void UnsupportedSetup() { }

        private void UniversalDeepLinkingSetup()
        {
            // Accessing the plugin instance or subscribing can throw when its native side is not
            // set up. A missing entry point gets its own log message, any other exception is
            // logged as it is, and in both cases the constructor still completes, just without a
            // subscription.
            try
            {
                //Library might not be correctly configured for this platform.
                DeepLinkManager.Instance.LinkActivated += UniversalDeepLinkingLinkReceived;
            }
            catch (EntryPointNotFoundException)
            {
                Debug.LogError("Deep link plugin not configured. Attempting to add callback failed during initializtion.");
            }
            catch (Exception err)
            {
                Debug.LogError(err);
            }
        }

        private void UnityDeepLinkSetup()
        {
            Application.deepLinkActivated += UnityDeepLinkReceived;
            // Captures the URL the app was launched with, if any; it is stored but not routed,
            // while later activations arrive through UnityDeepLinkReceived.
            DeepLink = Application.absoluteURL;
        }

        private void UnityDeepLinkReceived(string link)
        {
            DeepLink = link;
            HandleRoute(link);
        }

        private void UniversalDeepLinkingLinkReceived(LinkActivation link)
        {
            DeepLink = link.Uri;
            HandleRoute(link.Uri);
        }

        private void HandleRoute(string url)
        {
            string path = "any";
            // If the route were absent, the link would be kept in DeepLink but otherwise dropped.
            if (_routes.TryGetValue(path, out DeepLinkRoute route))
            {
                route.RouteAction?.Invoke(url);
            }
        }

        public void Dispose()
        {
            // Unsubscribes only from the source chosen at construction, so the mode field must not
            // change after the constructor runs.
            switch (_mode)
            {
                case StrategyMode.UnityStrategy:
                    Application.deepLinkActivated -= UnityDeepLinkReceived;
                    break;
                case StrategyMode.UniversalDeepLinkingStrategy:
                    DeepLinkManager.Instance.LinkActivated -= UniversalDeepLinkingLinkReceived;
                    break;
                default:
                    break;
            }
        }
    }
}
