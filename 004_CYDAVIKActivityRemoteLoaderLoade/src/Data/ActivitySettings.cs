using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYDAVIK.ActivityRemoteLoader.Loader.Data
{
    /// <summary>
    ///     Model for activity settings from the LCMS catalog / payload JSON
    /// </summary>
    internal class ActivitySettings
    {
        /// <summary>
        ///     JSON Var for <see cref="ActivityConfigurationAddressableKey"/>
        /// </summary>
        [JsonProperty("ActivityConfigurationAddressableKey")]
        public string ActivityConfigurationAddressableKey;

        /// <summary>
        ///     JSON Var for <see cref="ThemeCatalogKey"/>
        /// </summary>
        [JsonProperty("ThemeCatalogKey")]
        public string ThemeCatalogKey;

        /// <summary>
        ///     JSON Var for <see cref="CatalogUrls"/>
        /// </summary>
        [JsonProperty("catalog_urls")]
        public List<string> CatalogUrls;

        /// <summary>
        ///     JSON Var for <see cref="IsPretest"/>
        /// </summary>
        [JsonProperty("is_pretest")]
        public bool IsPretest;
    }
}
