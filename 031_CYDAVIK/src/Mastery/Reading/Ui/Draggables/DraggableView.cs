/*
 * Relays the drag events of a DraggableMono component on the injected Transform as Dragged, but
 * only while IsEnabled is true. IsEnabled also switches that component's enabled flag. OnReady has
 * to run first: it reuses or adds the component, subscribes to it and sets IsEnabled to true. When
 * the component reports its destruction, the view unsubscribes and drops its reference. Dispose
 * destroys the component and clears the listeners.
 */
using System;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    /// <summary>
    /// Passes on the pointer and drag events of its DraggableMono as Dragged while enabled.
    /// </summary>
    public class DraggableView : View<IDraggableModel>, IDraggableView
    {
        public event DraggableEventHandler Dragged;

        [InjectReference] public Transform Transform { get; private set; }

        /// <summary>
        /// Before OnReady there is no component, so setting this only stores the flag, and OnReady
        /// then overwrites it with true.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                if (_draggableMono != null)
                {
                    _draggableMono.enabled = value;
                }
            }
        }

        private bool _isEnabled;
        private DraggableMono _draggableMono;

        public override void OnReady()
        {
            base.OnReady();

            // Discards listeners from any earlier OnReady call and lets OnDraggableEvent invoke
            // Dragged without a null check.
            Dragged = delegate { };
            _draggableMono = Transform.GetOrAddComponent<DraggableMono>();
            _draggableMono.DraggableEvent += OnDraggableEvent;
            _draggableMono.Destroyed += OnDraggableDestroyed;
            IsEnabled = true;
        }

        private void OnDraggableEvent(object sender, DraggableEventArgs args)
        {
            if (IsEnabled)
            {
                Dragged(this, args);
            }
        }

        private void OnDraggableDestroyed(object sender, EventArgs args)
        {
            _draggableMono.DraggableEvent -= OnDraggableEvent;
            _draggableMono.Destroyed -= OnDraggableDestroyed;
            // Clearing the reference keeps later IsEnabled changes from touching a destroyed
            // component.
            _draggableMono = null;
        }

        public void Dispose()
        {
            Object.Destroy(_draggableMono);
            Dragged = null;
        }
    }
}
