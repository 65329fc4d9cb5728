/*
 * Supplies the request objects that callers fill and pass to IMvcFactory.
 */
namespace CYDAVIK.SpruceMVC.Interfaces
{
    public interface IMvcRequestFactory
    {
        IMvcRequest Create();
    }
}
