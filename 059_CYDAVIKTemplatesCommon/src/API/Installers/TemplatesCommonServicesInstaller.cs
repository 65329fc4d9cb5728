/*
 * Zenject installer for the shared template services. It first runs the animation sequencing
 * installer on the same container, then binds the activity transition service, the audio service
 * and the timeline prefab rehydrator as single, eagerly created instances.
 */
using CYDAVIK.AnimationSequencing.Installers;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TimelineImporter.Services;
using Zenject;

namespace CYDAVIK.TemplatesCommon.API.Installers
{
    public class TemplatesCommonServicesInstaller : Installer<TemplatesCommonServicesInstaller>
    {
        public override void InstallBindings()
        {
            // Installs into this installer's own Container, so those bindings live beside the ones
            // below.
            AnimationSequencingInstaller.Install(Container);

            Container.Bind<IActivityTransitionService>().To<ActivityTransitionService>().AsSingle().NonLazy();
            Container.Bind<ITemplatesAudioService>().To<TemplatesAudioService>().AsSingle().NonLazy();
            Container.Bind<TimelinePrefabRehydrator>().AsSingle().NonLazy();
        }
    }
}
