/*
 * Wrong-answer item of DatasetAnimation kind holding four strings read from JSON.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesFeedback.Data.WAF.Items
{
    public class DatasetAnimationWAFItem :  WAFItem
    {
        public override WAFType WAFType => WAFType.DatasetAnimation;
        
        [JsonProperty]
        public string TemplateType { get; private set; }
        /// <summary>
        /// Only this property has a public setter, so it can be reassigned after deserialization.
        /// </summary>
        [JsonProperty]
        public string AddressableKey { get; set; }
        
        [JsonProperty]
        public string TimelineAsset { get; private set; }

        [JsonProperty]
        public string UnityPackage { get; private set; }
    }
}
