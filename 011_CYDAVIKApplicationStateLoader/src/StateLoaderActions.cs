/*
 * Public entry point for loading a state: LoadState passes the configuration and token unchanged
 * to the internal StateLoader, and disposing this disposes that loader.
 */
using System;
using System.Threading;
using CYDAVIK.ApplicationFramework;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.ApplicationStateLoader
{
    public sealed class StateLoaderActions : IDisposable
    {
        private readonly StateLoader _stateLoader;

        internal StateLoaderActions(StateLoader stateLoader)
        {
            _stateLoader = stateLoader;
        }

        /// <summary>
        /// With the default token the load cannot be cancelled.
        /// </summary>
        public UniTask LoadState(StateConfiguration stateConfiguration, CancellationToken cancellationToken = default)
        {
            return _stateLoader.LoadState(stateConfiguration, cancellationToken);
        }

        public void Dispose()
        {
            _stateLoader?.Dispose();
        }
    }
}
