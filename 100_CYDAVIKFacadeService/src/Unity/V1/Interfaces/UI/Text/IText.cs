/*
 * A memberless interface that TextFacade implements.
 */
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;
using UnityEngine.UI;

namespace CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text
{
    public interface IText
    {
    }
}
