/*
 * A memberless interface that TransformFacade implements.
 */
using CYDAVIK.FacadeService.Unity.V1.Interfaces;

namespace CYDAVIK.FacadeService.Unity.V1.Interfaces
{
    public interface ITransform
    {
    }
}
