/*
 * Describes one API call by profile key and endpoint key instead of a full URL. It carries call
 * arguments, form fields, binary parts, headers, the HTTP method and result callbacks. Both
 * constructors create every collection, so callers can add to them straight away.
 */
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Attributes;
using CYDAVIK.WebServices.V1.Core;
using CYDAVIK.WebServices.V1.Interfaces;
using System;
using System.Collections.Generic;

namespace CYDAVIK.ApiServices.V1.Core
{
    public class ApiRequest : IWebRequest, IApiRequest
    {
        public string ApiProfileKey { get; set; }
        public string EndpointKey { get; set; }
        public List<object> Arguments { get; set; }
        public Uri Uri { get; set; }
        public Dictionary<string, string> Fields { get; set; }
        public Dictionary<string, byte[]> BinaryData { get; set; }
        public Dictionary<string, string> BinaryNames { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public HttpMethod Method { get; set; }

        /// <summary>
        /// The callbacks are marked to be left out of JSON, so a serialized request carries only
        /// data.
        /// </summary>
        [JsonIgnore]
        public Action<IWebResponse> SuccessCallback { get; set; }

        [JsonIgnore]
        public Action<IWebResponse> FailureCallback { get; set; }

        /// <summary>
        /// Leaves ApiProfileKey null; SubAccountService builds all of its requests this way.
        /// </summary>
        public ApiRequest(string endpointKey, HttpMethod method = HttpMethod.GET) : this(null, endpointKey, method)
        {
                
        }

        public ApiRequest(string profileKey, string endpointKey, HttpMethod method = HttpMethod.GET)
        {
            ApiProfileKey = profileKey;
            EndpointKey = endpointKey;
            // Arguments starts empty; callers such as SubAccountService add the request object as
            // its only entry.
            Arguments = new List<object>();
            Method = method;
            Fields = new Dictionary<string, string>();
            BinaryData = new Dictionary<string, byte[]>();
            BinaryNames = new Dictionary<string, string>();
            Headers = new Dictionary<string, string>();
        }
    }
}
