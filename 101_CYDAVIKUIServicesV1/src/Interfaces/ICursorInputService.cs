using CYDAVIK.UIServices.V1.Core;

namespace CYDAVIK.UIServices.V1.Interfaces
{
    public interface ICursorInputService
    {
    }
}
