/*
 * Zenject installer that binds ManipulativeRegistrationService as one shared instance, resolvable
 * both as its concrete type and as IManipulativeRegistrationService.
 */
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Services;
using Zenject;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Installers
{
    public class ManipulativeInputColliderEventSystemInstaller : Installer<ManipulativeInputColliderEventSystemInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ManipulativeRegistrationService>().AsSingle();
        }
    }
}
