/*
 * Registers the reactive prop service with the Zenject container as one shared instance, created
 * eagerly, unless an earlier installer already bound the interface.
 */
using Zenject;
using CYDAVIK.TemplatesCharacters.ReactiveGameProps;
using CYDAVIK.TemplatesCharacters.API.Services.Interfaces;

namespace CYDAVIK.TemplatesCharacters.API.Installers
{
    public class TemplateCharactersServicesInstaller : Installer<TemplateCharactersServicesInstaller>
    {
        public override void InstallBindings()
        {
            // With this guard, running the installer again in a container adds no second binding,
            // and an existing binding is kept.
            if (!Container.HasBinding<IReactiveGamePropService>())
            {
                Container
                    .Bind<IReactiveGamePropService>()
                    .To<ReactiveGamePropService>()
                    .AsSingle()
                    .NonLazy();
            }
        }
    }
}
