/*
 * Holds fixed string keys for the popup overlay base and the generic popup, plus a popup layer
 * name.
 */
namespace CYDAVIK.MasteryPopupService.Data
{
    internal static class MasteryPopupServiceConstants
    {
        public const string PopupOverlayBaseAddressableKey = "MasteryPopup_PopupOverlayBase";
        public const string GenericPopupAddressableKey = "MasteryPopup_GenericPopup";
        
        public const string PopupLayer = "Popup";
    }
}
