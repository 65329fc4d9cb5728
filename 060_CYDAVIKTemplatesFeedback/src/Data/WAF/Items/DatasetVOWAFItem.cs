/*
 * DatasetVO wrong-answer item whose WAFVO string has a private setter filled from JSON.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesFeedback.Data.WAF.Items
{
    public class DatasetVOWAFItem : WAFItem
    {
        public override WAFType WAFType => WAFType.DatasetVO;
        
        [JsonProperty]
        public string WAFVO { get; private set; }
    }
}
