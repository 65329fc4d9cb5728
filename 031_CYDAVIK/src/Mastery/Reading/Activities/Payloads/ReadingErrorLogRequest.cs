/*
 * Wraps one error log payload under the "error_log" key.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public class ReadingErrorLogRequest
    {
        [JsonProperty("error_log")]
        public ErrorLogPayload ErrorLogPayload { get; set; }
    }
}
