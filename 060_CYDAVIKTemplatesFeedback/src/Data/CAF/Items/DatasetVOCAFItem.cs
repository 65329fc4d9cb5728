/*
 * DatasetVO correct-answer item whose CAFVO string has a private setter filled from JSON.
 */
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesFeedback.Data.CAF.Items
{
    public class DatasetVOCAFItem : CAFItem
    {
        public override CAFType Type => CAFType.DatasetVO;
        
        [JsonProperty]
        public string CAFVO { get; private set; }
    }
}
