/*
 * Resolves SpruceMVC views from a KrakenIoc container using the request's view category; the
 * Create overloads are virtual so subclasses can change the lookup.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.SpruceMVC.KrakenIoc.Core
{
    public class ViewStrategy : IViewStrategy
    {
        protected IContainer _container;

        public ViewStrategy(IContainer container)
        {
            _container = container;
        }

        public virtual TView Create<TView>(IMvcRequest spruceRequest) where TView : IView
        {
            return _container.ResolveWithCategory<TView>(spruceRequest?.ViewCategory);
        }

        public virtual TView Create<TView, TModel>(IMvcRequest spruceRequest) where TView : IView<TModel>
        {
            // TModel only constrains TView; resolution matches the model-less overload, and a null
            // request passes a null category.
            return _container.ResolveWithCategory<TView>(spruceRequest?.ViewCategory);
        }
    }
}
