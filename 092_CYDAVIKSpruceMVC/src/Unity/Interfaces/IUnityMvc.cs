using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.SpruceMVC.Unity.Interfaces
{
    /// <summary>
    /// A request whose view lives on RootGameObject.
    /// </summary>
    public interface IUnityMvcRequest : IMvcRequest
    {
        GameObject RootGameObject { get; }
        IUnityMvcRequest WithRootGameObject(GameObject rootGameObject);
    }

    public interface IUnityMvcRequestFactory
    {
        IUnityMvcRequest Create();
    }

    /// <summary>
    /// Fills a view's [InjectReference] members from its GameObject hierarchy, then runs the
    /// registered middlewares on it.
    /// </summary>
    public interface IUnityViewInjector
    {
        void Inject(IView view, GameObject root);
        void RegisterMiddleware(IUnityViewInjectorMiddleware middleware);
    }

    public interface IUnityViewInjectorMiddleware
    {
        void Inject(IView view, GameObject root);
    }
}
