/*
 * Nine pivot positions on a three-by-three grid, valued 0 to 8 row by row from top-left.
 */
namespace CYDAVIK.Mastery.Reading.Utilities
{
    public enum PivotPresets
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }
}
