using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameWorld
{
    /// <summary>
    /// A gate on a stroke's path: while enabled, it reports to its painter when the blurt's collider
    /// touches its box collider; the painter accepts the gates in path order only.
    /// </summary>
    internal class TraceTracker : MonoBehaviour
    {
        public bool Enabled;

        private PointerPainter _painter;
        private Collider _blurtCollider;

        public void Initialize(PointerPainter painter, BlurtMover blurtMover)
        {
            _painter = painter;
            _blurtCollider = blurtMover.GetComponent<Collider>();
        }

        private void Update()
        {
            if (Enabled && _blurtCollider != null && GetComponent<BoxCollider>().bounds.Intersects(_blurtCollider.bounds))
            {
                _painter.RegisterTrace(this);
            }
        }
    }
}
