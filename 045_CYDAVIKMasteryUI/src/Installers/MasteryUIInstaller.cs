/*
 * Registers the two UI services with Zenject.
 */
using CYDAVIK.MasteryUI.API.Avatar;
using CYDAVIK.MasteryUI.API.Audio;
using CYDAVIK.MasteryUI.Audio;
using CYDAVIK.MasteryUI.Avatar;
using Zenject;


namespace CYDAVIK.MasteryUI.Installers
{
    public class MasteryUIInstaller : Installer<MasteryUIInstaller>
    {
        public override void InstallBindings()
        {
            // AsSingle gives all users one shared instance, and NonLazy creates it as soon as the
            // container starts rather than on first request.
            Container.Bind<IMasteryUIAvatarButtonService>().To<MasteryUIAvatarButtonService>().AsSingle().NonLazy();
            Container.Bind<IMasteryUIAudioService>().To<MasteryUIAudioService>().AsSingle().NonLazy();
        }
    }
}
