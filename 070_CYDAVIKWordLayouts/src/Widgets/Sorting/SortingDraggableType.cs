namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    /// <summary>
    /// Selects which kind of draggable is created for a sorting item.
    /// </summary>
    public enum SortingDraggableType
    {
        /// <summary>
        /// 3-dimensional Text Blurt.
        /// </summary>
        Blurt,
        /// <summary>
        /// Letter Tile.
        /// </summary>
        Tile,
    }
}
