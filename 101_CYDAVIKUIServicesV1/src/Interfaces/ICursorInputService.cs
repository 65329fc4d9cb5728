/*
 * A memberless interface that CursorInputService implements.
 */
namespace CYDAVIK.UIServices.V1.Interfaces
{
    public interface ICursorInputService
    {
    }
}
