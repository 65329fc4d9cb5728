/*
 * Holds the catalog URL list parsed from an activity's JSON info.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYDAVIK.ActivityPreloader.Runtime
{
    internal class ActivitySettings
    {
        [JsonProperty("catalog_urls")] public List<string> CatalogUrls;
    }
}
