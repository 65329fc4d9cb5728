/*
 * View contracts; MvcFactory assigns Model and calls OnReady before the controller's.
 */
namespace CYDAVIK.SpruceMVC.Interfaces
{
    public interface IView
    {
        bool IsEnabled { get; set; }
        void OnReady();
    }

    public interface IView<TModel> : IView
    {
        TModel Model { get; set; }
    }
}
