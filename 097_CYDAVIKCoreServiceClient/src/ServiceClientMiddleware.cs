using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace CYDAVIK.Core.ServiceClient
{
    /// <summary>
    /// The hooks of one profile. Request hooks run just before each request is sent (so they can
    /// add headers), lowest priority first, hooks of equal priority in the order they were added.
    /// </summary>
    public class ServiceClientMiddleware
    {
        private readonly List<(Action<UnityWebRequest, IServiceRequestHandler> hook, int priority)> _requestHooks =
            new List<(Action<UnityWebRequest, IServiceRequestHandler>, int)>();

        public void AddRequestHook(Action<UnityWebRequest, IServiceRequestHandler> hook, int priority)
        {
            int index = _requestHooks.FindLastIndex(entry => entry.priority <= priority) + 1;
            _requestHooks.Insert(index, (hook, priority));
        }

        internal void RunRequestHooks(UnityWebRequest request, IServiceRequestHandler handler)
        {
            foreach ((Action<UnityWebRequest, IServiceRequestHandler> hook, int priority) in _requestHooks)
            {
                hook(request, handler);
            }
        }
    }
}
