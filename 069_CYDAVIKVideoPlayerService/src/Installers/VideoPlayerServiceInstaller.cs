using CYDAVIK.VideoPlayerService.Factories;
using Zenject;

namespace CYDAVIK.VideoPlayerService.Installers
{
    /// <summary>
    /// Installs the Video Player Service
    /// </summary>
    public class VideoPlayerServiceInstaller : Installer<VideoPlayerServiceInstaller>
    {
        /// <summary>
        /// Bindings used to install the Video Player Service
        /// </summary>
        public override void InstallBindings()
        {
            // NonLazy builds the single factory when the container is built, not on the first
            // injection.
            Container.Bind<VideoPlayerFactory>().AsSingle().NonLazy();
        }
    }
}
