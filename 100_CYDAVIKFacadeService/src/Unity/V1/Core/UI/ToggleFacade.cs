/*
 * Ties IToggle to the Facade base class specialised for Unity's Toggle.
 */
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI;
using UnityEngine.UI;

namespace CYDAVIK.FacadeService.Unity.V1.Core.UI
{
    public class ToggleFacade : Facade<Toggle>, IToggle
    {
    }
}
