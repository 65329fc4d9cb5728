/*
 * Facade over UnityEngine.UI.Text, fully qualified because Text here names this namespace.
 */
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;
using UnityEngine.UI;

namespace CYDAVIK.FacadeService.Unity.V1.Core.UI.Text
{
    public class TextFacade : Facade<UnityEngine.UI.Text>, IText
    {
    }
}
