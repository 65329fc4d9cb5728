/*
 * Builds the controller object for MvcFactory, which then assigns its view and model; the request
 * carries the categories and model.
 */
namespace CYDAVIK.SpruceMVC.Interfaces
{
    public interface IControllerStrategy
    {
        TController Create<TController, TView>(IMvcRequest spruceRequest)
            where TController : IController<TView>
            where TView : IView;

        TController Create<TController, TModel, TView>(IMvcRequest spruceRequest)
            where TController : IController<TModel, TView>
            where TView : IView<TModel>;
    }
}
