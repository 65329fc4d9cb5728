/*
 * Returns the version string for a bundle key.
 */
namespace CYDAVIK.Mastery.Reading
{
    public interface IBundleVersionProvider
    {
        string GetVersion(string bundleKey);
    }
}
