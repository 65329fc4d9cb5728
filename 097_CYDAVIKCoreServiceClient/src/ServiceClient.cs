using System.Collections.Generic;
using System.Threading.Tasks;
using CYDAVIK.Core.ServiceClient.Exceptions;
using UnityEngine.Networking;

namespace CYDAVIK.Core.ServiceClient
{
    /// <summary>
    /// The shell's one way to its server. Each profile ("default") has a request handler, which
    /// builds the request and reads the answer, and middleware, whose hooks see every request just
    /// before it is sent. Requests finish on the frame loop, like any UnityWebRequest.
    /// </summary>
    public class ServiceClient
    {
        private readonly Dictionary<string, IServiceRequestHandler> _handlers = new Dictionary<string, IServiceRequestHandler>();
        private readonly Dictionary<string, ServiceClientMiddleware> _middleware = new Dictionary<string, ServiceClientMiddleware>();

        /// <summary>
        /// Null when no handler is set for the profile.
        /// </summary>
        public IServiceRequestHandler GetHandler(string profile)
        {
            _handlers.TryGetValue(profile, out IServiceRequestHandler handler);
            return handler;
        }

        public void SetHandler(string profile, IServiceRequestHandler handler)
        {
            _handlers[profile] = handler;
        }

        /// <summary>
        /// Made on first use, so hooks can be added before the profile's handler is set.
        /// </summary>
        public ServiceClientMiddleware GetMiddleware(string profile)
        {
            if (!_middleware.TryGetValue(profile, out ServiceClientMiddleware middleware))
            {
                middleware = new ServiceClientMiddleware();
                _middleware.Add(profile, middleware);
            }
            return middleware;
        }

        /// <summary>
        /// Sends the payload to the endpoint through the profile's handler and returns the answer
        /// read as T. An answer with an error status, or none at all, fails with
        /// ServiceClientException carrying the status (0 without an answer) and what the server
        /// said; a missing handler fails with ServiceClientInternalException.
        /// </summary>
        public async Task<T> Request<T>(string endpoint, object payload = null, string profile = "default")
        {
            IServiceRequestHandler handler = GetHandler(profile);
            if (handler == null)
            {
                throw new ServiceClientInternalException("No request handler is set for the profile " + profile);
            }

            using (UnityWebRequest request = handler.CreateRequest(endpoint, payload))
            {
                GetMiddleware(profile).RunRequestHooks(request, handler);

                TaskCompletionSource<bool> sent = new TaskCompletionSource<bool>();
                request.SendWebRequest().completed += operation => sent.SetResult(true);
                await sent.Task;

                if (request.result != UnityWebRequest.Result.Success)
                {
                    string answer = request.downloadHandler?.text;
                    throw new ServiceClientException((int)request.responseCode, string.IsNullOrEmpty(answer) ? request.error : answer);
                }
                return handler.ReadResponse<T>(request);
            }
        }
    }
}
