/*
 * Binds AnimatedCharactersService as a single instance created when the container starts. Binding
 * its interfaces too lets Zenject dispose it with the container.
 */
using CYDAVIK.AnimatedCharacters;
using Zenject;

namespace CYDAVIK.AnimatedCharacters.Installers
{
    public sealed class AnimatedCharactersInstaller : Installer<AnimatedCharactersInstaller>
    {
        public override void InstallBindings()
        {
            Container
                .BindInterfacesAndSelfTo<AnimatedCharactersService>()
                .AsSingle()
                .NonLazy();
        }
    }
}
