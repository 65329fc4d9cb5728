namespace CYDAVIK.SpruceMVC.Interfaces
{
    /// <summary>
    /// What to build: the categories pick the container bindings for the controller and the view.
    /// </summary>
    public interface IMvcRequest
    {
        object ControllerCategory { get; }
        object ViewCategory { get; }
        object Model { get; }
        IMvcRequest WithModel(object model);
    }

    public interface IMvcRequestFactory
    {
        IMvcRequest Create();
    }

    public interface IMvcFactory
    {
        TController Create<TController, TView>(IMvcRequest request)
            where TController : IController<TView>
            where TView : IView;

        TController Create<TController, TModel, TView>(IMvcRequest request)
            where TController : IController<TModel, TView>
            where TView : IView<TModel>;
    }

    public interface IControllerStrategy
    {
        TController Create<TController, TView>(IMvcRequest spruceRequest)
            where TController : IController<TView>
            where TView : IView;

        TController Create<TController, TModel, TView>(IMvcRequest spruceRequest)
            where TController : IController<TModel, TView>
            where TView : IView<TModel>;
    }

    public interface IViewStrategy
    {
        TView Create<TView>(IMvcRequest spruceRequest) where TView : IView;
        TView Create<TView, TModel>(IMvcRequest spruceRequest) where TView : IView<TModel>;
    }
}
