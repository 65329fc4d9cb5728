/*
 * Provider for TextFacade; the component type is fully qualified since Text names the namespace.
 */
using UnityEngine.UI;

namespace CYDAVIK.FacadeService.Unity.V1.Core.UI.Text
{
    public class TextFacadeProvider : FacadeProvider<TextFacade, UnityEngine.UI.Text>
    {
    }
}
