using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

namespace CYDAVIK.KrakenIoc.Core.V1
{
    /// <summary>
    /// Injects objects from the container it was made for.
    /// </summary>
    public class Injector : IInjector
    {
        private readonly IContainer _container;

        public Injector(IContainer container)
        {
            _container = container;
        }

        public virtual void Inject(object target)
        {
            _container.Inject(target);
        }
    }
}
