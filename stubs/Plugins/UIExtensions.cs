// Stand-in for UI Extensions' UILineRenderer: a UI graphic that draws a line through points; here it holds them.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] Points = new Vector2[0];
    }
}
