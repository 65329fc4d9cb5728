/*
 * Supplies the view instance for MvcFactory, which then injects it and assigns its model.
 */
namespace CYDAVIK.SpruceMVC.Interfaces
{
    public interface IViewStrategy
    {
        TView Create<TView>(IMvcRequest spruceRequest) where TView : IView;
        TView Create<TView, TModel>(IMvcRequest spruceRequest) where TView : IView<TModel>;
    }
}
