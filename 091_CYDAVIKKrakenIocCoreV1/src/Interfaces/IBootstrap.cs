namespace CYDAVIK.KrakenIoc.Core.V1.Interfaces
{
    /// <summary>
    /// A group of bindings that a container sets up in one step (Container.Bootstrap).
    /// </summary>
    public interface IBootstrap
    {
        void SetupBindings(IContainer container);
    }
}
