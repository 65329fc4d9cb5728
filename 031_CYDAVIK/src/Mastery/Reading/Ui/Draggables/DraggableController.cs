/*
 * Wraps a draggable view: it exposes the view's enabled flag and transform, and relays the view's
 * Dragged events as its own with itself as sender. OnReady must run before events arrive, and
 * Dispose detaches and disables the view.
 */
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public class DraggableController : Controller<IDraggableModel, IDraggableView>,
        IDraggableController
    {
        public bool IsEnabled
        {
            get => View.IsEnabled;
            set => View.IsEnabled = value;
        }
        public UnityEngine.Transform Transform => View.Transform;
        public event DraggableEventHandler Dragged;

        public override void OnReady()
        {
            base.OnReady();
            // This installs an empty handler so Dragged can be raised without a null check. It
            // also replaces any subscriber added before OnReady.
            Dragged = (a, b) => { };
            View.Dragged += OnDragged;
        }
        private void OnDragged(object sender, DraggableEventArgs args)
        {
            Dragged(this, args);
        }
        public void Dispose()
        {
            Dragged = null;
            View.Dragged -= OnDragged;
            View.IsEnabled = false;
            View.Dispose();
        }
    }
}
