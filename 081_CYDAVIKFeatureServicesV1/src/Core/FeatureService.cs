/*
 * Keeps the container passed at construction and registers handler types in it, binding each under
 * IFeatureHandler with the request type as its category.
 */
using CYDAVIK.FeatureServices.V1.Events;
using CYDAVIK.FeatureServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.FeatureServices.V1.Core
{
    public partial class FeatureService : IFeatureService
    {
        /// <summary>
        /// Every Link call adds its binding to this container.
        /// </summary>
        private IContainer _container;

        public event FeatureRequestHandled FeatureHandled;

        public bool ShouldLog { get; set; }

        public FeatureService(IContainer container)
        {
            _container = container;
        }

        public void Link<TFeature, THandler>()
            where TFeature : IFeatureRequest
            where THandler : IFeatureHandler<TFeature>
        {
            // The request type is the category, which keys the binding by request type.
            _container.Bind<IFeatureHandler>().To<THandler>().WithCategory(typeof(TFeature));
        }
    }
}
