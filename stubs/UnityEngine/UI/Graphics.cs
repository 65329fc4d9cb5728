// Stand-in for Unity's uGUI graphics: Graphic, MaskableGraphic, Image, RawImage, Text, Mask (state only, nothing is drawn).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;

        // The enabled raycast targets whose rectangle holds the screen point, the one drawn on top first.
        internal static List<Graphic> RaycastTargetsAt(Vector2 screenPoint)
        {
            var hits = new List<(Graphic graphic, int order, List<int> path)>();
            foreach (var graphic in Object.FindObjectsOfType<Graphic>())
            {
                if (!graphic.raycastTarget || !graphic.isActiveAndEnabled || graphic.rectTransform == null || !UIInput.BlocksRaycasts(graphic.gameObject))
                    continue;
                var canvas = graphic.GetComponentInParent<Canvas>();
                var camera = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
                if (RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, screenPoint, camera))
                    hits.Add((graphic, canvas != null ? canvas.rootCanvas.sortingOrder : 0, DrawPath(graphic.transform)));
            }
            // Higher root sortingOrder comes first; within one order, sibling-index paths from the
            // root compare left to right, so [0,2] comes before [0,1,3], and a child [0,1] comes
            // before its parent [0] as the one drawn later.
            hits.Sort((a, b) => a.order != b.order ? b.order.CompareTo(a.order) : -ComparePaths(a.path, b.path));
            return hits.ConvertAll(h => h.graphic);
        }

        private static List<int> DrawPath(Transform transform)
        {
            var path = new List<int>();
            for (; transform != null; transform = transform.parent)
                path.Insert(0, transform.GetSiblingIndex());
            return path;
        }

        private static int ComparePaths(List<int> a, List<int> b)
        {
            for (var i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            }
            return a.Count.CompareTo(b.Count);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
        public bool preserveAspect { get; set; }
        public float pixelsPerUnitMultiplier { get; set; } = 1f;

        private float _fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }
}
