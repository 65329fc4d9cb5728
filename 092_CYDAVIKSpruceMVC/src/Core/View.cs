using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.SpruceMVC.Core
{
    /// <summary>
    /// A view is a component on the request's root object; its [InjectReference] members are filled
    /// before OnReady.
    /// </summary>
    public abstract class View : MonoBehaviour, IView
    {
        public virtual bool IsEnabled { get; set; }

        public virtual void OnReady()
        {
        }
    }

    public abstract class View<TModel> : View, IView<TModel>
    {
        public TModel Model { get; set; }
    }
}
