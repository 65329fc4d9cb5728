using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.KrakenIoc.Core;
using CYDAVIK.SpruceMVC.Unity.Interfaces;

namespace CYDAVIK.SpruceMVC.Unity.KrakenIoc.Core
{
    /// <summary>
    /// Views of a Unity request are components: the one already on the request's root object, else
    /// one of the type the container binds for the view (by the request's view category) is added.
    /// </summary>
    public class UnityViewStrategy : ViewStrategy
    {
        public UnityViewStrategy(IContainer container) : base(container)
        {
        }

        public override TView Create<TView>(IMvcRequest spruceRequest)
        {
            return FindOrAdd<TView>(spruceRequest) ?? base.Create<TView>(spruceRequest);
        }

        public override TView Create<TView, TModel>(IMvcRequest spruceRequest)
        {
            return FindOrAdd<TView>(spruceRequest) ?? base.Create<TView, TModel>(spruceRequest);
        }

        private TView FindOrAdd<TView>(IMvcRequest spruceRequest) where TView : IView
        {
            var root = (spruceRequest as IUnityMvcRequest)?.RootGameObject;
            if (root == null)
            {
                return default;
            }
            var view = root.GetComponent<TView>();
            if (view != null)
            {
                return view;
            }
            var type = ((Container)_container).BoundTypeOf(typeof(TView), spruceRequest.ViewCategory);
            return (TView)(object)root.AddComponent(type);
        }
    }
}
