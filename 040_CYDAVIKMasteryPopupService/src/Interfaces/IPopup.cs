using Cysharp.Threading.Tasks;
using UnityEngine.Events;
using CYDAVIK.MasteryPopupService.Data;

namespace CYDAVIK.MasteryPopupService.Interfaces
{
    /// <summary>
    /// Kept internal so callers only reach popups through IPopupHandle; Initialize receives the
    /// close callback the popup invokes to report itself closed.
    /// </summary>
    internal interface IPopup
    {
        /// <summary>
        /// Initializes the popup with the given data.
        /// </summary>
        UniTask Initialize(AbstractPopupConfigData popupConfigData, UnityAction<IPopup> closeAction);

        /// <summary>
        /// Displays the popup UI (or triggers its open animation/logic).
        /// </summary>
        UniTask ShowPopup();

        /// <summary>
        /// Conceals the popup UI (or triggers its close animation/logic).
        /// </summary>
        void HidePopup();

        /// <summary>
        /// Clean-up, e.g. releasing handles, unsubscribing events, etc.
        /// </summary>
        void Destroy();
        
        /// <summary>
        /// Updates the current popup instance with new configuration data.
        /// </summary>
        UniTask UpdateData(AbstractPopupConfigData popupConfigData);
    }
}
