using System.Collections.Generic;
using CYDAVIK.Core.ServiceClient.Exceptions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace CYDAVIK.Core.ServiceClient
{
    /// <summary>
    /// The app's API server. A request is a form POST to the server URL joined with the endpoint,
    /// with two JSON fields: "args", the caller's payload, and "context", every context variable
    /// set here (client_info, token, debug). The answer's body is the JSON of the type asked for.
    /// </summary>
    public class CydavikApiRequestHandler : IServiceRequestHandler
    {
        private readonly string _serverUrl;
        private readonly Dictionary<string, object> _context = new Dictionary<string, object>();

        public CydavikApiRequestHandler(string serverUrl)
        {
            _serverUrl = serverUrl;
        }

        /// <summary>
        /// Goes with every later request; setting a name again replaces its value.
        /// </summary>
        public void SetContextVariable(string name, object value)
        {
            _context[name] = value;
        }

        public UnityWebRequest CreateRequest(string endpoint, object payload)
        {
            WWWForm form = new WWWForm();
            form.AddField("args", JsonConvert.SerializeObject(payload));
            form.AddField("context", JsonConvert.SerializeObject(_context));
            return UnityWebRequest.Post(_serverUrl.TrimEnd('/') + "/" + endpoint.TrimStart('/'), form);
        }

        public T ReadResponse<T>(UnityWebRequest request)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(request.downloadHandler.text);
            }
            catch (JsonException exception)
            {
                throw new ServiceClientDeserializationException(
                    "The answer of " + request.url + " does not read as " + typeof(T).Name, exception);
            }
        }
    }
}
