/*
 * Maps nested wrong-answer JSON: 'WAFContainer' lists containers, each 'dataArray' entry holding a
 * 'waf' item list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using CYDAVIK.TemplatesFeedback.Utilities.JsonConverters;

namespace CYDAVIK.TemplatesFeedback.Data.WAF
{
    /// <summary>
    /// On the base type, this converter handles every WAFItem read, including each 'waf' list
    /// element.
    /// </summary>
    [JsonConverter(typeof(WAFItemConverter))]
    public abstract class WAFItem
    {
        public abstract WAFType WAFType { get;}
    }
    
    public class WrongAnswerFeedbackData
    {
        [JsonProperty("WAFContainer")]
        public List<WrongAnswerFeedbackContainer> Container { get; set; }
    }

    public class WrongAnswerFeedbackContainer
    {
        [JsonProperty("dataArray")]
        public List<Data> Data { get; set; }
    }

    public class Data
    {
        [JsonProperty("waf")] 
        public List<WAFItem> Items { get; set; }
    }
}
