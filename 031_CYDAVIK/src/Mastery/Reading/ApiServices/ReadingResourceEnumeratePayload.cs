/*
 * Adds a Retry map to the resource enumerate payload; ReadingAppSetup reads its "delay" and
 * "limit" entries into the retry helper.
 */
using System.Collections.Generic;
using CYDAVIK.ApiServices.V1.Payloads.ResourceEnumerate;

namespace CYDAVIK.Mastery.Reading.ApiServices
{
    [System.Serializable]
    public class ReadingResourceEnumeratePayload : ResourceEnumeratePayload
    {
        public Dictionary<string, object> Retry { get; set; }
    }
}
