// Stand-in for UnityEngine.RectTransform: anchors, pivot, size and the rectangle they give inside the parent's rectangle.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        // Size of the parent's rectangle (the screen for a root).
        private Rect ParentRect
        {
            get
            {
                if (_parent is RectTransform p)
                {
                    return p.rect;
                }
                return new Rect(-Screen.width * 0.5f, -Screen.height * 0.5f, Screen.width, Screen.height);
            }
        }

        // Where the anchors put the pivot in the parent's space, before anchoredPosition.
        private Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                Vector2 anchor = new Vector2(
                    Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                    Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
                return new Vector2(p.x + p.width * anchor.x, p.y + p.height * anchor.y);
            }
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { KeepAnchored(() => _anchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { KeepAnchored(() => _anchorMax = value); }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { KeepAnchored(() => _pivot = value); }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            // Worked out from localPosition on every read, so if the parent's rect changes size,
            // localPosition stays and anchoredPosition shifts. Unity keeps anchoredPosition and
            // moves localPosition instead.
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector2(_localPosition.x - reference.x, _localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference;
                _localPosition = new Vector3(reference.x + value.x, reference.y + value.y, _localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                Vector2 size = new Vector2(
                    _sizeDelta.x + (_anchorMax.x - _anchorMin.x) * p.width,
                    _sizeDelta.y + (_anchorMax.y - _anchorMin.y) * p.height);
                // The engine sizes a top-level Screen Space canvas to the screen.
                if (GetComponent<Canvas>() is Canvas canvas && canvas.renderMode != RenderMode.WorldSpace && canvas.rootCanvas == canvas)
                {
                    size = new Vector2(Screen.width, Screen.height);
                }
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = ParentRect;
            if (axis == Axis.Horizontal)
            {
                _sizeDelta.x = size - (_anchorMax.x - _anchorMin.x) * p.width;
            }
            else
            {
                _sizeDelta.y = size - (_anchorMax.y - _anchorMin.y) * p.height;
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        internal override void CopyPoseFrom(Transform source)
        {
            base.CopyPoseFrom(source);
            if (source is RectTransform r)
            {
                _anchorMin = r._anchorMin;
                _anchorMax = r._anchorMax;
                _sizeDelta = r._sizeDelta;
                _pivot = r._pivot;
            }
        }

        private void KeepAnchored(System.Action change)
        {
            Vector2 anchored = anchoredPosition;
            change();
            anchoredPosition = anchored;
        }
    }
}
