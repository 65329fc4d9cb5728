using CYDAVIK.TemplatesCommon.Services;
using Zenject;

namespace CYDAVIK.TemplatesWrapUpScreen.API.Installer
{
    /// <summary>
    /// The wrap-up scene's installer: the audio service the manager plays its sound with, and the wrap-up bindings.
    /// </summary>
    public class TemplatesWrapUpScreenSceneInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<ITemplatesAudioService>().To<TemplatesAudioService>().AsSingle();
            Container.Install<TemplatesWrapUpScreenInstaller>();
        }
    }
}
