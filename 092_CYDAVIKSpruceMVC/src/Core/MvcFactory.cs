using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.SpruceMVC.Core
{
    /// <summary>
    /// Builds a controller and its view through the strategies, injects both, then hands the model
    /// and view to the controller. The view is ready (OnReady) before the controller.
    /// </summary>
    public class MvcFactory : IMvcFactory
    {
        [Inject] private IContainer _container;
        [Inject] private IControllerStrategy _controllerStrategy;
        [Inject] private IViewStrategy _viewStrategy;

        public TController Create<TController, TView>(IMvcRequest request)
            where TController : IController<TView>
            where TView : IView
        {
            var controller = _controllerStrategy.Create<TController, TView>(request);
            var view = _viewStrategy.Create<TView>(request);
            Prepare(view, request);
            controller.View = view;
            view.OnReady();
            controller.OnReady();
            return controller;
        }

        public TController Create<TController, TModel, TView>(IMvcRequest request)
            where TController : IController<TModel, TView>
            where TView : IView<TModel>
        {
            var controller = _controllerStrategy.Create<TController, TModel, TView>(request);
            var view = _viewStrategy.Create<TView, TModel>(request);
            Prepare(view, request);
            var model = request?.Model is TModel typed ? typed : default;
            view.Model = model;
            controller.Model = model;
            controller.View = view;
            view.OnReady();
            controller.OnReady();
            return controller;
        }

        /// <summary>
        /// Injects the view; a view strategy that builds views from the container has injected them
        /// already, which does no harm.
        /// </summary>
        protected virtual void Prepare(IView view, IMvcRequest request)
        {
            _container.Inject(view);
        }
    }
}
