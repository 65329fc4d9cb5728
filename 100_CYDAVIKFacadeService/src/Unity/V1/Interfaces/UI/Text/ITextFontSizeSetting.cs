/*
 * A memberless interface that TextFontSizeSetting implements.
 */
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;

namespace CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text
{
    public interface ITextFontSizeSetting
    {
    }
}
