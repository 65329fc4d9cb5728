/*
 * Lets callers pass new configuration data to a popup through its handle.
 */
using Cysharp.Threading.Tasks;
using CYDAVIK.MasteryPopupService.Data;

namespace CYDAVIK.MasteryPopupService.Interfaces
{
    public interface IPopupHandle
    {
        UniTask UpdatePopup(AbstractPopupConfigData popupConfigData);
    }
}
