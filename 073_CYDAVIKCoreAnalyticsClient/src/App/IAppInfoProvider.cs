/*
 * App metadata contract; SessionInfoProvider reads the package and version names from it as source
 * and source version.
 */
namespace CYDAVIK.Core.Analytics.Client.App
{
    public interface IAppInfoProvider
    {
        string GetAppTitle();
        string GetPackageName();
        string GetVersionName();
        string GetStoreName();
        string GetUnityVersion();
    }
}
