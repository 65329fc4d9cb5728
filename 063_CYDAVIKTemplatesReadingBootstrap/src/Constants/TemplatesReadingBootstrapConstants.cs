/*
 * Holds the addressable key of the reading activity's game hierarchy prefab.
 */
#nullable enable
namespace CYDAVIK.TemplatesReadingBootstrap.Constants
{
    internal class TemplatesReadingBootstrapConstants
    {
        public const string GameHierarchyAddressableKey = "ReadingActvityGameHierarchyPrefab";
    }
}
