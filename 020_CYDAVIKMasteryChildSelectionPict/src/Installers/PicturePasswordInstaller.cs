/*
 * Registers the save-request processor, the success event (under its interfaces and its own type)
 * and the event holder as single non-lazy instances. All of them are created at install time, and
 * every popup shares them.
 */
using CYDAVIK.Mastery.ChildSelection.PicturePassword.Events;
using CYDAVIK.Mastery.ChildSelection.PicturePassword.PasswordAPI;
using Zenject;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.Installers
{
    public class PicturePasswordInstaller : Installer<PicturePasswordInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<PicturePasswordAPIProcessor>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<PicturePasswordSuccessEvent>().AsSingle().NonLazy();
            
            Container.Bind<PicturePasswordEvents>().AsSingle().NonLazy();
        }
    }
}
