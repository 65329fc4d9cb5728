// Stand-in for Unity's uGUI layout and canvas helpers: layout groups, LayoutElement, LayoutRebuilder, CanvasScaler, GraphicRaycaster.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset _padding = new RectOffset();

        public RectOffset padding
        {
            get { return _padding; }
            set { _padding = value; }
        }

        // Places the active children; called by LayoutRebuilder.
        internal abstract void Arrange();

        protected List<RectTransform> Children()
        {
            var children = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf && child is RectTransform rect)
                    children.Add(rect);
            }
            return children;
        }

        // Puts the child's top-left corner at (x, y) down from the group's top-left corner.
        protected static void Place(RectTransform child, float x, float y, Vector2 size)
        {
            child.anchorMin = new Vector2(0f, 1f);
            child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = size;
            child.anchoredPosition = new Vector2(x + size.x * child.pivot.x, -(y + size.y * (1f - child.pivot.y)));
        }

        /// <summary>
        /// Uses the child's current height and its current width, or an enabled LayoutElement's
        /// preferredWidth when that is not negative; Unity's groups can also use the children's
        /// minimum and flexible sizes.
        /// </summary>
        protected static Vector2 SizeOf(RectTransform child)
        {
            var size = child.rect.size;
            var element = child.GetComponent<LayoutElement>();
            if (element != null && element.enabled && element.preferredWidth >= 0f)
                size.x = element.preferredWidth;
            return size;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float _spacing;

        /// <summary>
        /// Children stack from the padded top-left corner with no child alignment or force-expand,
        /// both of which Unity's groups apply.
        /// </summary>
        internal void Arrange(bool horizontal)
        {
            float along = horizontal ? padding.left : padding.top;
            foreach (var child in Children())
            {
                var size = SizeOf(child);
                if (horizontal)
                    Place(child, along, padding.top, size);
                else
                    Place(child, padding.left, along, size);
                along += (horizontal ? size.x : size.y) + _spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Arrange() => Arrange(true);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Arrange() => Arrange(false);
    }

    // Rows of cells of one size, left to right and top to bottom, as many per row as fit the width.
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 _cellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 _spacing;

        internal override void Arrange()
        {
            var width = ((RectTransform)transform).rect.width - padding.left - padding.right;
            var perRow = Mathf.Max(1, Mathf.FloorToInt((width + _spacing.x) / (_cellSize.x + _spacing.x)));
            var children = Children();
            for (var i = 0; i < children.Count; i++)
                Place(children[i], padding.left + (i % perRow) * (_cellSize.x + _spacing.x), padding.top + (i / perRow) * (_cellSize.y + _spacing.y), _cellSize);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float _preferredWidth = -1f;

        public virtual float preferredWidth
        {
            get { return _preferredWidth; }
            set { _preferredWidth = value; }
        }
    }

    public class LayoutRebuilder
    {
        private static readonly List<RectTransform> _marked = new List<RectTransform>();

        // Arranges every enabled layout group under the rectangle, the innermost first.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
                return;
            var groups = layoutRoot.GetComponentsInChildren<LayoutGroup>();
            for (var i = groups.Length - 1; i >= 0; i--)
            {
                if (groups[i].isActiveAndEnabled)
                    groups[i].Arrange();
            }
        }

        // Rebuilt at the end of the frame (or by Canvas.ForceUpdateCanvases).
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            // Rebuilds the given rectangle itself, where Unity first walks up to the outermost
            // layout root; the -= before += keeps one LateUpdate subscription however many
            // rectangles are marked.
            if (rect == null || _marked.Contains(rect))
                return;
            EngineLoop.LateUpdate -= RebuildMarked;
            EngineLoop.LateUpdate += RebuildMarked;
            _marked.Add(rect);
        }

        internal static void RebuildMarked()
        {
            EngineLoop.LateUpdate -= RebuildMarked;
            var marked = _marked.ToArray();
            _marked.Clear();
            foreach (var rect in marked)
                ForceRebuildLayoutImmediate(rect);
        }
    }

    /// <summary>
    /// Settings only; nothing here scales the canvas, unlike Unity's CanvasScaler, which sets the
    /// canvas scale factor from them.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize,
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2,
        }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public override Camera eventCamera
        {
            get
            {
                var canvas = GetComponent<Canvas>();
                return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            }
        }
    }
}
