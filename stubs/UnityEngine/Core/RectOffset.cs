// Stand-in for UnityEngine.RectOffset: padding of a layout.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        [SerializeField] private int _left;
        [SerializeField] private int _right;
        [SerializeField] private int _top;
        [SerializeField] private int _bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            _left = left;
            _right = right;
            _top = top;
            _bottom = bottom;
        }

        public int left
        {
            get { return _left; }
            set { _left = value; }
        }

        public int right
        {
            get { return _right; }
            set { _right = value; }
        }

        public int top
        {
            get { return _top; }
            set { _top = value; }
        }

        public int bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }
    }
}
