/*
 * Declares the client configuration queries that other code depends on, keeping the internal
 * service and its settings asset hidden behind it.
 */
using UnityEngine;

namespace CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Runtime
{
    public interface IClientConfigurationService
    {
        string GetBaseUrl();
        string GetCDNUrl();
        string GetLegacyCDNUrl();
        string GetAppName();
        string GetVersion();
        string GetLocale();
        string GetPlatform();
        int GetTargetFramerate();
    }
}
