using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.KrakenIoc.Core;
using CYDAVIK.SpruceMVC.Unity.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Unity.Interfaces;

namespace CYDAVIK.SpruceMVC.Unity.KrakenIoc.Core
{
    /// <summary>
    /// The KrakenIoc bootstrap with the Unity parts: requests with a root object, views as
    /// components on it, and the view injector (one per container) for [InjectReference].
    /// </summary>
    public class SpruceMvcUnityKrakenIocBootstrap : SpruceMvcKrakenIocBootstrap
    {
        protected override void SetupServices(IContainer container)
        {
            base.SetupServices(container);
            container.Bind<IMvcFactory>().To<UnityMvcFactory>();
            container.Bind<IUnityMvcRequestFactory>().To<UnityMvcRequestFactory>();
            container.Bind<IUnityViewInjector>().To<UnityViewInjector>().AsSingleton();
        }

        protected override void SetupStrategies(IContainer container)
        {
            base.SetupStrategies(container);
            container.Bind<IViewStrategy>().To<UnityViewStrategy>();
        }
    }
}
