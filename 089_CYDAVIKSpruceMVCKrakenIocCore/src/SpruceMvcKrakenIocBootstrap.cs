/*
 * Registers SpruceMVC's MVC and request factories and the container-backed controller and view
 * strategies in a KrakenIoc container. SetupBindings runs SetupServices before SetupStrategies,
 * and each step is virtual so a subclass can replace or extend its bindings.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.SpruceMVC.KrakenIoc.Core
{
    public class SpruceMvcKrakenIocBootstrap : IBootstrap
    {
        /// <summary>
        /// An override that does not call the base method skips both registration steps.
        /// </summary>
        public virtual void SetupBindings(IContainer container)
        {
            SetupServices(container);
            SetupStrategies(container);
        }
        protected virtual void SetupServices(IContainer container)
        {
            container.Bind<IMvcFactory>().To<MvcFactory>();
            container.Bind<IMvcRequestFactory>().To<MvcRequestFactory>();
        }
        protected virtual void SetupStrategies(IContainer container)
        {
            container.Bind<IControllerStrategy>().To<ControllerStrategy>();
            container.Bind<IViewStrategy>().To<ViewStrategy>();
        }
    }
}
