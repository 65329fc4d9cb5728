/*
 * Holds addressable keys for the loading spinner and loading overlay canvases.
 */
namespace CYDAVIK.MasteryUI.Constants
{
    public class MasteryUIAddressableKeys
    {
        public const string CanvasLoadingSpinner = "MasteryUI_CanvasLoadingSpinner";
        public const string CanvasLoadingOverlay = "MasteryUI_CanvasLoadingOverlay";
    }
}
