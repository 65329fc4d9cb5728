using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.BlurtService.SequencePlayer;
using Zenject;

namespace CYDAVIK.Reading.BlurtService.API.Installers
{
    /// <summary>
    /// Both factories are single instances, created when the container is built instead of on first
    /// use.
    /// </summary>
    public class BlurtServiceInstaller : Installer<BlurtServiceInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<IBlurtFactory>().To<BlurtFactory>().AsSingle().NonLazy();
            Container.Bind<IBlurtSequenceFactory>().To<BlurtSequenceFactory>().AsSingle().NonLazy();
        }
    }
}
