/*
 * A memberless ITextBoldSetting whose implicit constructor meets BindSetting's new() constraint.
 */
using CYDAVIK.FacadeService.Unity.V1.Interfaces.UI.Text;

namespace CYDAVIK.FacadeService.Unity.V1.Core.UI.Text
{
    public class TextBoldSetting : ITextBoldSetting
    {
    }
}
