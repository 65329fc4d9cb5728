using CYDAVIK.FacadeService.Unity.V1.Interfaces;
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI;
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;
using CYDAVIK.FacadeService.V1.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.FacadeService.Unity.V1.Core.UI
{
    public class InputFieldFacadeProvider : FacadeProvider<InputFieldFacade, InputField>
    {
    }
}
