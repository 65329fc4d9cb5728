/*
 * Error report body for JSON: severity, message, request token, code and tags, each under a
 * lower-case key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public class ErrorLogPayload
    {
        [JsonProperty("severity")]
        public string Severity { get; private set; }
        [JsonProperty("message")]
        public string Message { get; private set; }
        [JsonProperty("request_token")]
        public string RequestToken { get; private set; }
        [JsonProperty("code")]
        public string Code { get; private set; }
        [JsonProperty("tags")]
        public List<string> Tags { get; private set; }

        public ErrorLogPayload(ErrorSeverity severity, string message, string requestToken, string code, List<string> tags)
        {
            // The enum is stored as its member name, so JSON carries the name rather than the
            // number.
            Severity = severity.ToString();
            Message = message;
            RequestToken = requestToken;
            Code = code;
            // The caller's list is stored as is, so later changes to that list appear in the
            // payload.
            Tags = tags;
        }
    }
}
