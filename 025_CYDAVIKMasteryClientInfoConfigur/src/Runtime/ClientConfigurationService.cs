/*
 * Serves client configuration from the AppSettings asset, which is loaded once in the constructor;
 * the version comes from Unity's Application.version and the platform is a fixed string.
 */
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Data;
using UnityEngine;

namespace CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Runtime
{
    internal class ClientConfigurationService : IClientConfigurationService
    {
        private readonly AppSettings _scriptableObjectSettings;

        public ClientConfigurationService()
        {
            // Resources.Load returns null when no asset exists at this path, and of the getters
            // only GetTargetFramerate checks for that.
            _scriptableObjectSettings = Resources.Load<AppSettings>(AppSettings.APP_SETTINGS_PATH);
        }

        public string GetBaseUrl()
        {
            return _scriptableObjectSettings.ServerURL;
        }

        public string GetCDNUrl()
        {
            return _scriptableObjectSettings.ContentURL;
        }

        public string GetLegacyCDNUrl()
        {
            return _scriptableObjectSettings.LegacyContentURL;
        }

        public string GetAppName()
        {
            return _scriptableObjectSettings.ApplicationName;
        }

        public string GetVersion()
        {
            // Read from the player build settings, not from the asset.
            return Application.version;
        }

        public string GetLocale()
        {
            return _scriptableObjectSettings.LocaleID;
        }

        public int GetTargetFramerate()
        {
            // Falls back to 60, the same as the asset field's default, when no asset was loaded.
            return _scriptableObjectSettings != null
                 ? _scriptableObjectSettings.TargetFramerate
                 : 60;
        }

        public string GetPlatform()
        {
            return "windows";
        }
    }
}
