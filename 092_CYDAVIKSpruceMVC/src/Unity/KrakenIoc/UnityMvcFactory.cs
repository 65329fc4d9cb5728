using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;

namespace CYDAVIK.SpruceMVC.Unity.KrakenIoc.Core
{
    /// <summary>
    /// After the container injects a view, its [InjectReference] members are filled from the
    /// request's root object.
    /// </summary>
    public class UnityMvcFactory : MvcFactory
    {
        [Inject] private IUnityViewInjector _viewInjector;

        protected override void Prepare(IView view, IMvcRequest request)
        {
            base.Prepare(view, request);
            var root = (request as IUnityMvcRequest)?.RootGameObject;
            if (root != null)
            {
                _viewInjector.Inject(view, root);
            }
        }
    }
}
