/*
 * Registers both services with Zenject as single, eagerly created instances, so consumers in the
 * container share one stack of loaded activities.
 */
namespace CYDAVIK.TemplatesRuntimeData.API.Installers
{
    using CYDAVIK.TemplatesRuntimeData.API.Services;
    using CYDAVIK.TemplatesRuntimeData.Services;
    using Zenject;

    public class TemplatesRuntimeDataServicesInstaller : Installer<TemplatesRuntimeDataServicesInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<IRuntimeDataService>().To<RuntimeDataService>().AsSingle().NonLazy();
            Container.Bind<IGeneralSettingsDeserializerService>().To<GeneralSettingsDeserializerService>().AsSingle().NonLazy();
        }
    }
}
