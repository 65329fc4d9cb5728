/*
 * A memberless interface that ToggleFacade implements.
 */
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI;

namespace CYDAVIK.FacadeService.Unity.V1.Interfaces.UI
{
    public interface IToggle
    {
    }
}
