/*
 * Binds the three validation services as container singletons created eagerly; eager creation
 * matters for ActivityValidationService, whose constructor subscribes to the loader's events.
 */
using Zenject;

namespace AppSpecific.Runtime.Debug.Activity.Validation.Installers
{
    public class ActivityValidationInstaller : Installer<ActivityValidationInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<IActivityValidationService>().To<ActivityValidationService>().AsSingle().NonLazy();
            Container.Bind<IAssetValidationService>().To<AssetValidationService>().AsSingle().NonLazy();
            Container.Bind<ITemplateActivityValidationService>().To<TemplateActivityValidationService>().AsSingle().NonLazy();
        }
    }
}
