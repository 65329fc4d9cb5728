/*
 * Resolves SpruceMVC controllers from a KrakenIoc container, keyed by the request's controller
 * category. Both Create overloads resolve identically; the view and model type parameters only
 * constrain which controller types may be requested.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.SpruceMVC.KrakenIoc.Core
{
    public class ControllerStrategy : IControllerStrategy
    {
        public IContainer _container;

        public ControllerStrategy(IContainer container)
        {
            _container = container;
        }

        public TController Create<TController, TView>(IMvcRequest spruceRequest)
            where TController : IController<TView>
            where TView : IView
        {
            // A null request yields a null category, which is passed to the container unchanged.
            return _container.ResolveWithCategory<TController>(spruceRequest?.ControllerCategory);
        }

        public TController Create<TController, TModel, TView>(IMvcRequest spruceRequest)
            where TController : IController<TModel, TView>
            where TView : IView<TModel>
        {
            return _container.ResolveWithCategory<TController>(spruceRequest?.ControllerCategory);
        }
    }
}
