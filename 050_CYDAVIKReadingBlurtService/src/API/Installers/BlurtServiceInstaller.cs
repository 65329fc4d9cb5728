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
            // The sequence factory resolves a new player of each kind per sequence (a bare Bind is transient).
            Container.Bind<BlurtSequencePlayerSeqmentedRead>();
            Container.Bind<BlurtSequencePlayerElongatedRead>();
            Container.Bind<BlurtSequencePlayerNormalRead>();
            Container.Bind<BlurtSequencePlayerElongatedAndNormalRead>();
        }
    }
}
