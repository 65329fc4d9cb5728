/*
 * Binds the two feedback interfaces and the overlay service in Zenject as single instances built
 * eagerly, not on first request.
 */
using CYDAVIK.TemplatesFeedback.API.Interfaces;
using CYDAVIK.TemplatesFeedback.LearningOverlay;
using CYDAVIK.TemplatesFeedback.Services;
using Zenject;

namespace CYDAVIK.TemplatesFeedback.API.Installers
{
    public class TemplateFeedbackServicesInstaller : Installer<TemplateFeedbackServicesInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<IWAFeedbackService>().To<WAFeedbackService>().AsSingle().NonLazy();
            Container.Bind<ICAFeedbackService>().To<CAFeedbackService>().AsSingle().NonLazy();
            // Bound to its own class, so consumers inject the concrete type.
            Container.Bind<WAFTimelineOverlayService>().To<WAFTimelineOverlayService>().AsSingle().NonLazy();
        }
    }
}
