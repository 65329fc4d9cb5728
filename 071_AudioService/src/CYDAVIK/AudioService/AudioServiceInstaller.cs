/*
 * Registers one AudioService with Zenject as a single instance, created eagerly when bindings
 * install.
 */
using Zenject;

namespace CYDAVIK.AudioService
{
    public class AudioServiceInstaller : Installer<AudioServiceInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<AudioService>()
                .AsSingle().NonLazy();
        }
    }
}
