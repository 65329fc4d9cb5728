/*
 * Zenject installer that binds the wrap-up factory interface to one shared WrapUpScreenFactory,
 * created when the container is built rather than on first resolve.
 */
using CYDAVIK.TemplatesWrapUpScreen.API.Factories;
using CYDAVIK.TemplatesWrapUpScreen.WrapUpScreen;
using Zenject;

namespace CYDAVIK.TemplatesWrapUpScreen.API.Installer
{
    public class TemplatesWrapUpScreenInstaller : Installer<TemplatesWrapUpScreenInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<IWrapUpScreenFactory>()
                .To<WrapUpScreenFactory>()
                .AsSingle()
                .NonLazy();
        }
    }
}
