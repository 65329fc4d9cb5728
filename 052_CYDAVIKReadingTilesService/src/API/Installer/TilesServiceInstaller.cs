using CYDAVIK.Reading.TilesService.Services;
using Zenject;
using CYDAVIK.Reading.TilesService.SequencePlayer;

namespace CYDAVIK.Reading.TilesService.API.Installer
{
    /// <summary>
    /// An Installer class used by other scripts to bind objects to containers.
    /// TilesServiceInstaller derives from the Installer class.
    /// </summary>
    public class TilesServiceInstaller : Zenject.Installer<TilesServiceInstaller>
    {
        /// <summary>
        /// NonLazy creates both factories when the container is built, not on first injection, and
        /// AsSingle shares one instance of each.
        /// </summary>
        public override void InstallBindings()
        {
            Container.Bind<ITileFactory>().To<TileFactory>().AsSingle().NonLazy();
            Container.Bind<ITileSequenceFactory>().To<TileSequenceFactory>().AsSingle().NonLazy();
        }
    }
}
