using CYDAVIK.MasteryPopupService.Interfaces;
using Zenject;

namespace CYDAVIK.MasteryPopupService.Installers
{
    public class MasteryPopupServiceInstaller : Installer<MasteryPopupServiceInstaller>
    {
        /// <summary>
        /// One popup service for the whole app; the shell initializes it once its prefabs can be loaded.
        /// </summary>
        public override void InstallBindings()
        {
            Container.Bind<IMasteryPopupService>().To<Service.MasteryPopupService>().AsSingle();
            Container.Bind<Services.MasterySharedPopupsService>().AsSingle();
        }
    }
}
