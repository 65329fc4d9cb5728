/*
 * Sets up the shared ServiceClient for API calls. Initialize builds a request handler pointed at
 * the configured base URL, registers it under the name "default" and attaches a client_info
 * context variable holding the application name, version, platform and locale. The ServiceClient
 * arrives through the constructor and the configuration service through the [Inject] method, so
 * Initialize needs both injection steps to have run.
 */
using System.Collections.Generic;
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Runtime;
using Zenject;

namespace CYDAVIK.MasteryShellGlobalInstallers.ServiceClientConfigurator
{
    public class MasteryServiceClientConfigurator
    {
        /// <summary>
        /// Key names of the client_info map; they must stay distinct, as the dictionary initializer
        /// throws on a duplicate key.
        /// </summary>
        private const string ApplicationKey = "application";
        private const string VersionKey = "version";
        private const string PlatformKey = "platform";
        private const string LocaleKey = "locale";
        
        readonly ServiceClient _serviceClient;

        private IClientConfigurationService _clientConfigurationService;
        public MasteryServiceClientConfigurator(ServiceClient serviceClient)
        {
            _serviceClient = serviceClient;
        }
        
        [Inject]
        private void InjectDependencies(IClientConfigurationService clientConfigurationService)
        {
            _clientConfigurationService = clientConfigurationService;
        }
        
        public void Initialize()
        {
            var cydavikApiRequestHandler = 
                new CydavikApiRequestHandler(_clientConfigurationService.GetBaseUrl());
            _serviceClient.SetHandler("default", cydavikApiRequestHandler);
            
            var contextVariables = new Dictionary<string, string>
            {
                {ApplicationKey, _clientConfigurationService.GetAppName()},
                {VersionKey, _clientConfigurationService.GetVersion()},
                {PlatformKey, _clientConfigurationService.GetPlatform()},
                {LocaleKey, _clientConfigurationService.GetLocale()}
            };
            
            // The context variable is set on the same handler instance that was registered under
            // "default" above.
            cydavikApiRequestHandler.SetContextVariable("client_info", contextVariables);
        }

    }
}
