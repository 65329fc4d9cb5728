/*
 * Runs the shell-wide setup: configures the default service client handler, applies the configured
 * target frame rate, then starts the analytics session. GlobalSystemsInstaller creates it with
 * Container.Instantiate, which calls InjectDependencies first, so all three fields are set before
 * Initialize runs.
 */
using CYDAVIK.MasteryAnalyticsService.Application;
using CYDAVIK.MasteryClientInfoConfiguration.ClientConfiguration.Runtime;
using CYDAVIK.MasteryShellGlobalInstallers.ServiceClientConfigurator;
using Zenject;
using UnityEngine;

namespace CYDAVIK.MasteryShellGlobalInstallers.Service
{
    internal class ShellGlobalSystemsInitializer
    {
        private IMasteryApplicationAnalyticsService _applicationAnalyticsService;
        private MasteryServiceClientConfigurator _masteryServiceClientConfigurator;
        private IClientConfigurationService _clientConfigurationService;

        [Inject]
        private void InjectDependencies(IMasteryApplicationAnalyticsService applicationAnalyticsService,
            MasteryServiceClientConfigurator masteryServiceClientConfigurator,  IClientConfigurationService clientConfigurationService)
        {
            _applicationAnalyticsService = applicationAnalyticsService;
            _masteryServiceClientConfigurator = masteryServiceClientConfigurator;
            _clientConfigurationService = clientConfigurationService;
        }

        public void Initialize()
        {
            // The service client is configured before the analytics session starts.
            ConfigurateServiceClient();
            SetTargetFramerate();
            
            // We are initializing the Session analytics with this
            _applicationAnalyticsService.StartSession();


        }
        
        
        private void SetTargetFramerate()
        {
            // Application.targetFrameRate is a global Unity setting, so this value applies to the
            // whole app and comes from client configuration.
            Application.targetFrameRate = _clientConfigurationService.GetTargetFramerate();
        }


        private void ConfigurateServiceClient()
        {
            _masteryServiceClientConfigurator.Initialize();
        }
        
    }
}
