using UnityEngine;

namespace CYDAVIK.TextMeshProExtensions
{
    /// <summary>
    /// Contains data about a highlight, includes the RectTransform. The RectTransform can be used to modify the displayed highlight directly.
    /// </summary>
    /// <remarks>
    /// Child RectTransforms that are not aligned correctly can also safely have their positions and pivots changed.
    /// Example: Spawn a prefab as a child of the Highlight.
    /// </remarks>
    public struct Highlight
    {
        /// <summary>
        /// RectTransform of a Highlight
        /// </summary>
        public RectTransform RectTransform;

        /// <summary>
        /// Stores the zero-based index of the line that the Highlight occurs on in TMP_Text
        /// </summary>
        public int LineIndex;

        /// <summary>
        /// Stores the substring of text that the Highlight contains
        /// </summary>
        public string Text;

        /// <summary>
        /// Creates a Highlight when given a RectTransform, lineIndex, and text
        /// </summary>
        /// <param name="rectTransform">Stores the RectTransform of a Highlight</param>
        /// <param name="lineIndex">Stores the zero-based index of the line that the Highlight occurs on in TMP_Text</param>
        /// <param name="text">Stores the substring of text that the Highlight contains</param>
        public Highlight(RectTransform rectTransform, int lineIndex, string text)
        {
            // RectTransform must be non-null here, since its name is set in the constructor.
            this.RectTransform = rectTransform;
            this.Text = text;
            // The GameObject is renamed to the covered text so each highlight can be told apart in
            // the hierarchy.
            this.RectTransform.name = this.Text;
            this.LineIndex = lineIndex;
        }
    }
}
