/*
 * Public view of one hub activity, filled only within this assembly; CatalogUrls and
 * BoxArtAddressableKey are null when hub_data is absent.
 */
namespace CYDAVIK.MasteryHub.Data
{
    public class ActivityInfo
    {
        public string Cid { get; internal set; }

        public string NodeId { get; internal set; }

        public string[] CatalogUrls { get; internal set; }

        public string BoxArtAddressableKey { get; internal set; }

        public string ActivityType { get; internal set; }
    }
}
