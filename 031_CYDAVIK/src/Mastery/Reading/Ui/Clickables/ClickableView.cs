/*
 * Drives a clickable's visuals and turns raw pointer events into button events. OnReady gets or
 * adds a ClickableMono on the transform, finds the normal, pressed and disabled child objects from
 * the model's paths, and enables the button. Pointer events then flow from ClickableMono to
 * OnClickableEvent, which calls SetPressed and raises ButtonDown, ButtonUp or ButtonClicked; all
 * of this is ignored while disabled. _isEnabled and _isPressed hold the state, and SetEnabled and
 * SetPressed keep the child objects in step with them.
 */
using System;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public class ClickableView : View<IClickableModel>, IClickableView
    {
        public event ClickableEventHandler ButtonDown;
        public event ClickableEventHandler ButtonUp;
        public event ClickableEventHandler ButtonClicked;

        [InjectReference] public Transform Transform { get; private set; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetEnabled(value);
        }

        private bool _isEnabled;
        private bool _isPressed;
        private ClickableMono _clickableMono;

        private GameObject _normalState;
        private GameObject _pressedState;
        private GameObject _disabledState;

        public override void OnReady()
        {
            base.OnReady();

            ButtonDown = delegate { };
            ButtonUp = delegate { };
            ButtonClicked = delegate { };

            _clickableMono = Transform.GetOrAddComponent<ClickableMono>();

            if (_clickableMono != null)
            {
                _clickableMono.ClickableEvent += OnClickableEvent;
                _clickableMono.Destroyed += OnClickableDestroyed;
            }

            _normalState = InitializeState(Model.Data.NormalStatePath);
            _pressedState = InitializeState(Model.Data.PressedStatePath);
            _disabledState = InitializeState(Model.Data.DisabledStatePath);

            if (_normalState != null)
            {
                _normalState.SetActive(true);
            }

            // _isEnabled starts false, so this takes the enabling path of SetEnabled. That path
            // shows the normal visual and hides the pressed and disabled ones where they exist.
            IsEnabled = true;
            SetPressed(false);
        }

        private GameObject InitializeState(string path)
        {
            // A missing path yields null, and every later use of a state object checks for null,
            // so any of the three visuals may be absent.
            return !string.IsNullOrEmpty(path) ? Transform.GetChildGameObject(path, false) : null;
        }

        /// <summary>
        /// SetPressed does nothing while disabled, so it is called both before and after the flag
        /// changes. Disabling: the first call (still enabled) shows normal and hides pressed, the
        /// second is skipped, then normal is hidden and disabled is shown. Enabling: the first call
        /// is skipped, the second clears the pressed visual, then normal is shown and disabled
        /// hidden. Without a disabled visual, only the pressed reset happens.
        /// </summary>
        private void SetEnabled(bool value)
        {
            SetPressed(false);
            _isEnabled = value;

            if (_clickableMono != null)
            {
                _clickableMono.enabled = _isEnabled;
            }

            SetPressed(false);

            if (_disabledState != null)
            {
                if (_normalState != null)
                {
                    _normalState.SetActive(_isEnabled);
                }

                _disabledState.SetActive(!_isEnabled);
            }
        }

        /// <summary>
        /// Normal and pressed are swapped only when a pressed visual exists. The disabled visual is
        /// always hidden, since this only runs while enabled.
        /// </summary>
        public void SetPressed(bool value)
        {
            if (!IsEnabled)
            {
                return;
            }

            _isPressed = value;

            if (_pressedState != null)
            {
                if (_normalState != null)
                {
                    _normalState.SetActive(!_isPressed);
                }

                _pressedState.SetActive(_isPressed);
            }

            if (_disabledState != null)
            {
                _disabledState.SetActive(false);
            }
        }

        private void OnClickableEvent(object sender, ClickableEventArgs args)
        {
            if (!IsEnabled)
            {
                return;
            }

            // Up and Click both clear the pressed visual, so the button looks released whichever
            // arrives. An undefined event kind throws.
            switch (args.ClickType)
            {
                case ClickableEventArgs.EventType.Down:
                    SetPressed(true);
                    ButtonDown(this, args);
                    break;

                case ClickableEventArgs.EventType.Up:
                    SetPressed(false);
                    ButtonUp(this, args);
                    break;

                case ClickableEventArgs.EventType.Click:
                    SetPressed(false);
                    ButtonClicked(this, args);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Drops the references once the component is gone, so SetEnabled and Dispose no longer
        /// touch it.
        /// </summary>
        private void OnClickableDestroyed(object sender, EventArgs args)
        {
            if (_clickableMono != null)
            {
                _clickableMono.ClickableEvent -= OnClickableEvent;
                _clickableMono.Destroyed -= OnClickableDestroyed;
                _clickableMono = null;
            }
        }

        /// <summary>
        /// Unity destroys the component at the end of the frame; its OnDestroy then raises
        /// Destroyed, which unhooks this view. Listeners are cleared here so no button event is
        /// raised afterwards.
        /// </summary>
        public void Dispose()
        {
            Object.Destroy(_clickableMono);

            ButtonDown = null;
            ButtonUp = null;
            ButtonClicked = null;
        }
    }
}
