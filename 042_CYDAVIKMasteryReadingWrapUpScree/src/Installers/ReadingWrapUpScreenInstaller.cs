/*
 * Binds the end event as an eagerly created singleton under its own type and its interfaces, then
 * the events holder, which receives that same instance.
 */
using CYDAVIK.MasteryReadingWrapUpScreen.Events;
using Zenject;

namespace CYDAVIK.MasteryReadingWrapUpScreen.Installers
{
    public class ReadingWrapUpScreenInstaller : Installer<ReadingWrapUpScreenInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<WrapUpScreenEndEvent>().AsSingle().NonLazy();
            Container.Bind<WrapUpScreenEvents>().AsSingle().NonLazy();
        }
    }
}
