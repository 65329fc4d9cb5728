/*
 * An empty class implementing ICursorInputService; it declares no members.
 */
using CYDAVIK.UIServices.V1.Interfaces;

namespace CYDAVIK.UIServices.V1.Core
{
    public class CursorInputService : ICursorInputService
    {
    }
}
