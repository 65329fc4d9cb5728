using CYDAVIK.TemplatesBookPlayer.Analytics;
using CYDAVIK.TemplatesBookPlayer.Data;
using CYDAVIK.TemplatesCommon.Services;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// The <see cref="BookBootstrap"/> class serves as the primary entry point for setting up Zenject dependencies related to the Book Player.
    /// </summary>
    public class BookBootstrap : MonoInstaller
    {
        public override void InstallBindings()
        {
            // NonLazy makes the container create these services when bindings are installed, not
            // on first injection. AsSingle shares one instance across all consumers.
            Container.Bind<BookAnalyticsService>().AsSingle().NonLazy();
            Container.Bind<BookSettingsContainer>().AsSingle().NonLazy();
            Container.Bind<ITemplatesAudioService>().To<TemplatesAudioService>().AsSingle().NonLazy();

            // The template manager must be a component on the same GameObject as this installer.
            // It is bound as that existing instance rather than created by the container.
            BookPlayerTemplateManager templateManager = base.GetComponent<BookPlayerTemplateManager>();
            Container.Bind<BookPlayerTemplateManager>()
                .FromInstance(templateManager).AsSingle().NonLazy();
        }
    }
}
