using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.SpruceMVC.Core
{
    /// <summary>
    /// A controller gets its view (and model) from the MVC factory, then OnReady.
    /// </summary>
    public abstract class Controller<TView> : IController<TView> where TView : IView
    {
        public TView View { get; set; }
        public virtual bool IsEnabled { get; set; }

        public virtual void OnReady()
        {
        }
    }

    public abstract class Controller<TModel, TView> : Controller<TView>, IController<TModel, TView> where TView : IView<TModel>
    {
        public TModel Model { get; set; }
    }
}
