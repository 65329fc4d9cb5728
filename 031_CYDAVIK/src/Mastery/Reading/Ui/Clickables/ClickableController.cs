/*
 * Wraps a clickable view and re-raises its down, up and click events with the controller as
 * sender, so listeners depend on the controller rather than the view. OnReady hooks the view's
 * events; Dispose unhooks them, disables the view and disposes it.
 */
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public class ClickableController : Controller<IClickableModel, IClickableView>, IClickableController
    {
        public event ClickableEventHandler ButtonDown;
        public event ClickableEventHandler ButtonUp;
        public event ClickableEventHandler ButtonClicked;

        public bool IsEnabled
        {
            get => View.IsEnabled;
            set => View.IsEnabled = value;
        }

        public Transform Transform => View.Transform;

        public override void OnReady()
        {
            base.OnReady();

            // Empty handlers let the relay methods raise events without null checks, but they also
            // replace any subscriptions made before OnReady.
            ButtonDown = delegate { };
            ButtonUp = delegate { };
            ButtonClicked = delegate { };

            View.ButtonDown += OnButtonDown;
            View.ButtonUp += OnButtonUp;
            View.ButtonClicked += OnButtonClicked;
        }

        private void OnButtonDown(object sender, ClickableEventArgs args)
        {
            ButtonDown(this, args);
        }

        private void OnButtonUp(object sender, ClickableEventArgs args)
        {
            ButtonUp(this, args);
        }

        private void OnButtonClicked(object sender, ClickableEventArgs args)
        {
            ButtonClicked(this, args);
        }

        public void Dispose()
        {
            // Once listeners are cleared and the view events unhooked, the controller raises
            // nothing further.
            ButtonDown = null;
            ButtonUp = null;
            ButtonClicked = null;

            View.ButtonDown -= OnButtonDown;
            View.ButtonUp -= OnButtonUp;
            View.ButtonClicked -= OnButtonClicked;

            View.IsEnabled = false;
            View.Dispose();
        }
    }
}
