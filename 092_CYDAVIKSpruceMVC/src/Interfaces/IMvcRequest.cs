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
}
