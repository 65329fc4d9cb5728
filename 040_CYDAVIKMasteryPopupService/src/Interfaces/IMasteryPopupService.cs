using Cysharp.Threading.Tasks;
using CYDAVIK.MasteryPopupService.Data;

namespace CYDAVIK.MasteryPopupService.Interfaces
{
    /// <summary>
    /// Public-facing interface for the popup service.
    /// </summary>
    public interface IMasteryPopupService
    {
        /// <summary>
        /// Performs any necessary initialization for this popup service instance.
        /// </summary>
        UniTask Initialize();

        /// <summary>
        /// Shows a generic popup using the given configuration data.
        /// </summary>
        /// <param name="configData">Configuration data for the popup to show.</param>
        UniTask<IPopupHandle> ShowGenericPopup(GenericPopupConfigData configData);
        
        /// <summary>
        /// Checks if any popup is currently open.
        /// </summary>
        /// <returns>True if at least one popup is open, otherwise false.</returns>
        bool IsAnyPopupOpen();

        /// <summary>
        /// Checks if a specific popup handle is currently open.
        /// </summary>
        /// <param name="popupHandleToCheck">The popup handle to check.</param>
        /// <returns>True if the specified popup is open, otherwise false.</returns>
        bool IsPopupOpen(IPopupHandle popupHandleToCheck);
        
        /// <summary>
        /// Closes all currently open popups, if any.
        /// </summary>
        void CloseAllPopups();
    }
}
