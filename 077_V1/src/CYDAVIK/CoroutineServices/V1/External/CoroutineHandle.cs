/*
 * Declares a sealed, memberless class implementing ICoroutineHandle.
 */
using CYDAVIK.CoroutineServices.V1.Core;
using CYDAVIK.CoroutineServices.V1.Interfaces;
namespace CYDAVIK.CoroutineServices.V1.External
{
    public sealed class CoroutineHandle:ICoroutineHandle
    {
    }
}
