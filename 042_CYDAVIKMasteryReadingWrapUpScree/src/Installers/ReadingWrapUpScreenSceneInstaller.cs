/*
 * Registers one shared WrapUpScreenService in this installer's container, created eagerly at
 * install time.
 */
using Zenject;

namespace CYDAVIK.MasteryReadingWrapUpScreen.Installers
{
    internal class ReadingWrapUpScreenSceneInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<WrapUpScreenService>().AsSingle().NonLazy();
        }
    }
}
