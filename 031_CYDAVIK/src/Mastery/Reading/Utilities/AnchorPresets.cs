/*
 * Named anchor layouts: nine fixed points on a three-by-three grid, then presets that stretch
 * along the bottom edge, one axis, or both axes.
 */
namespace CYDAVIK.Mastery.Reading.Utilities
{
    /// <summary>
    /// Add to RectTransform to show anchor options inspector
    /// </summary>
    public enum AnchorPresets
    {
        TopLeft,
        TopCenter,
        TopRight,

        MiddleLeft,
        MiddleCenter,
        MiddleRight,

        BottomLeft,
        BottonCenter,
        BottomRight,
        BottomStretch,

        /// <summary>
        /// Values count up from zero in declared order, so inserting or reordering members changes
        /// every later integer.
        /// </summary>
        VertStretchLeft,
        VertStretchRight,
        VertStretchCenter,

        HorStretchTop,
        HorStretchMiddle,
        HorStretchBottom,

        StretchAll
    }
}
