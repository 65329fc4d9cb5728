/*
 * Names the camera layers a handler can be given; each constant's value equals its identifier.
 */
namespace CYDAVIK.CameraUtilities.API.Defaults
{
    /// <summary>
    /// These strings are also passed to LayerMask.NameToLayer, so a layer of the same name must
    /// exist in the project's layer settings for objects to be moved onto it.
    /// </summary>
    public static class DefaultTemplateCameraHandlerLayerNames
    {
        public const string ActivityCanvasOrthographic = "ActivityCanvasOrthographic";
        public const string Activity3DPerspective = "Activity3DPerspective";
        public const string DragCanvasOrthographic = "DragCanvasOrthographic";
        public const string Drag3DPerspective = "Drag3DPerspective";
        public const string Activity2DOrthographic = "Activity2DOrthographic";
        public const string Drag2DOrthographic = "Drag2DOrthographic";
        public const string HUD = "HUD";
        public const string Popup = "Popup";
        public const string Cutscene = "Cutscene";
        public const string Transition = "Transition";
        public const string Menu = "Menu";
        public const string Background = "Background";
    }
}
