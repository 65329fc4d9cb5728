/*
 * Entry point for building a controller together with its view, and optionally a model taken from
 * the request, ready for use.
 */
namespace CYDAVIK.SpruceMVC.Interfaces
{
    public interface IMvcFactory
    {
        TController Create<TController, TView>(IMvcRequest request)
            where TController : IController<TView>
            where TView : IView;

        TController Create<TController, TModel, TView>(IMvcRequest request)
            where TController : IController<TModel, TView>
            where TView : IView<TModel>;
    }
}
