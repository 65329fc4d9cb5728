namespace CYDAVIK.KrakenIoc.Core.V1.Interfaces
{
    /// <summary>
    /// Fills the [Inject] fields, properties and methods of an object that already exists.
    /// </summary>
    public interface IInjector
    {
        void Inject(object target);
    }
}
