/*
 * Controller contracts: MvcFactory assigns Model and View, then calls OnReady after the view's own
 * OnReady.
 */
namespace CYDAVIK.SpruceMVC.Interfaces
{
    public interface IController
    {
        bool IsEnabled { get; set; }
        void OnReady();
    }

    public interface IController<TView> : IController where TView : IView
    {
        TView View { get; set; }
    }

    public interface IController<TModel, TView> : IController<TView> where TView : IView<TModel>
    {
        TModel Model { get; set; }
    }
}
