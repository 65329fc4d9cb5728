/*
 * Application setup contract: holds the API host and environment, runs setup and start, exits or
 * returns home, and reports the user agent, token, versions, platform and tracking values.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.App
{
    public interface IAppSetup
    {
        string ApiHostUrl { get; set; }
        string Environment { get; set; }

        void Setup();
        IPromise Start();
        void Exit();
        void CrashToHomePage();
        string GetUserAgent();
        string GetUserToken();
        string GetMasteryApplicationName();
        string GetMasteryClientVersion();
        string GetPlatform();
        string GetTrackingCookie();
        string GetFormattedAppVersion();
    }
}
