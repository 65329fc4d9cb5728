/*
 * Provider for ToggleFacade; it declares nothing, so everything comes from FacadeProvider.
 */
using UnityEngine.UI;

namespace CYDAVIK.FacadeService.Unity.V1.Core.UI
{
    public class ToggleFacadeProvider : FacadeProvider<ToggleFacade, Toggle>
    {
    }
}
