/*
 * Makes a GameObject a source of pointer callbacks that can be switched off. When a callback is
 * added for an event kind, it attaches a matching InputEventHandler subclass to the GameObject on
 * demand, and it destroys that handler once its last callback is removed. On Start it records the
 * child Graphics that are raycast targets and the enabled 3D and 2D colliders in the hierarchy.
 * Interactable then flips exactly those recorded components. Components that are disabled at
 * Start, or added later, are never touched.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.MonoBehaviours
{
    internal class ManipulativeObject : MonoBehaviour, IManipulativeObject
    {
        /// <summary>
        /// These start out as empty arrays rather than null, so setting Interactable before Start
        /// loops over nothing instead of throwing.
        /// </summary>
        private Graphic[] _graphics = new Graphic[0];
        private Collider[] _colliders = new Collider[0];
        private Collider2D[] _collider2Ds = new Collider2D[0];
        private bool _interactable = true;
        private bool _instantiated;

        public GameObject GameObject => gameObject;

        public bool Interactable
        {
            get => _interactable;
            // Only a real change does any work. Before Start the arrays are still empty, so the
            // value is only stored here and Start applies it afterwards.
            set
            {
                if (_interactable != value)
                {
                    _interactable = value;
                    ToggleAllColliders(_interactable);
                }
            }
        }

        /// <summary>
        /// The arrays must be gathered before the toggle below can run. A false value that was set
        /// before Start takes effect at this point.
        /// </summary>
        private void Start()
        {
            GatherGraphics();
            GatherColliders();
            GatherCollider2Ds();

            if (!_interactable)
            {
                ToggleAllColliders(false);
            }
        }

        /// <summary>
        /// Graphics control UI raycasts, while the collider lists control physics raycasts.
        /// Disabling all three stops pointer events from reaching this object.
        /// </summary>
        private void ToggleAllColliders(bool enabled)
        {
            ToggleGraphicRaycastTarget(enabled);
            ToggleColliders(enabled);
            ToggleCollider2Ds(enabled);
        }

        private void ToggleGraphicRaycastTarget(bool enabled)
        {
            for (int i = 0; i < _graphics.Length; i++)
            {
                _graphics[i].raycastTarget = enabled;
            }
        }

        private void ToggleColliders(bool enabled)
        {
            for (int i = 0; i < _colliders.Length; i++)
            {
                _colliders[i].enabled = enabled;
            }
        }

        private void ToggleCollider2Ds(bool enabled)
        {
            for (int i = 0; i < _collider2Ds.Length; i++)
            {
                _collider2Ds[i].enabled = enabled;
            }
        }

        private void GatherGraphics()
        {
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            List<Graphic> graphicsList = new List<Graphic>();

            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic graphic = graphics[i];

                // Only graphics that are raycast targets at Start are kept. Re-enabling them later
                // therefore cannot turn on a graphic that was meant to be non-interactive.
                if (graphic.raycastTarget)
                {
                    graphicsList.Add(graphic);
                }
            }

            _graphics = graphicsList.ToArray();
        }

        private void GatherColliders()
        {
            Collider[] colliders = GetComponentsInChildren<Collider>();
            List<Collider> colliderList = new List<Collider>();

            for (int i = 0; i < colliders.Length; i++)
            {
                Collider collider = colliders[i];

                // Colliders that are disabled at Start are left out of the list, so later toggles
                // leave them disabled.
                if (collider.enabled)
                {
                    colliderList.Add(collider);
                }
            }

            _colliders = colliderList.ToArray();
        }

        private void GatherCollider2Ds()
        {
            Collider2D[] collider2Ds = GetComponentsInChildren<Collider2D>();
            List<Collider2D> collider2DList = new List<Collider2D>();

            for (int i = 0; i < collider2Ds.Length; i++)
            {
                Collider2D collider2D = collider2Ds[i];

                if (collider2D.enabled)
                {
                    collider2DList.Add(collider2D);
                }
            }

            _collider2Ds = collider2DList.ToArray();
        }

        /// <summary>
        /// Reuses the handler that already has listeners, or else adds a new handler component, so
        /// each event kind normally has one live handler on this GameObject.
        /// </summary>
        private void AddEventListener<TEventHandler>(Action<GameObject> callback) where TEventHandler : InputEventHandler
        {
            InputEventHandler eventHandler;
            TEventHandler handler = GetActiveHandler<TEventHandler>();

            if (handler != null)
            {
                eventHandler = handler;
            }
            else
            {
                // A new handler is created when none has listeners. This covers a handler that is
                // waiting for its deferred Destroy, which still shows up in GetComponents until
                // the end of the frame.
                eventHandler = gameObject.AddComponent<TEventHandler>();
            }

            eventHandler.AddListener(callback);
        }

        /// <summary>
        /// Returns the handler that still has listeners, skipping one already queued for destruction.
        /// </summary>
        private TEventHandler GetActiveHandler<TEventHandler>() where TEventHandler : InputEventHandler
        {
            TEventHandler[] handlers = GetComponents<TEventHandler>();

            for (int i = 0; i < handlers.Length; i++)
            {
                if (handlers[i].ListenerCount > 0)
                {
                    return handlers[i];
                }
            }

            return null;
        }

        /// <summary>
        /// A callback that was never added is ignored. So is one passed when no handler has
        /// listeners.
        /// </summary>
        private void RemoveEventListener<TEventHandler>(Action<GameObject> callback) where TEventHandler : InputEventHandler
        {
            TEventHandler handler = GetActiveHandler<TEventHandler>();

            if (handler != null)
            {
                handler.RemoveListener(callback);

                // Destroying the empty handler keeps idle components off the GameObject. The
                // Destroy takes effect only later in the frame, which is why GetActiveHandler
                // filters by ListenerCount.
                if (handler.ListenerCount == 0)
                {
                    Destroy(handler);
                }
            }
        }

        /// <summary>
        /// Each public add or remove method maps one event kind to its handler type. Every kind has
        /// its own listener list.
        /// </summary>
        public void AddClickListener(Action<GameObject> callback)
        {
            AddEventListener<ClickEventHandler>(callback);
        }

        public void AddPointerDownListener(Action<GameObject> callback)
        {
            AddEventListener<PointerDownEventHandler>(callback);
        }

        public void AddPointerUpListener(Action<GameObject> callback)
        {
            AddEventListener<PointerUpEventHandler>(callback);
        }

        public void AddPointerEnterListener(Action<GameObject> callback)
        {
            AddEventListener<PointerEnterEventHandler>(callback);
        }

        public void AddPointerExitListener(Action<GameObject> callback)
        {
            AddEventListener<PointerExitEventHandler>(callback);
        }

        public void RemoveClickListener(Action<GameObject> callback)
        {
            RemoveEventListener<ClickEventHandler>(callback);
        }

        public void RemovePointerDownListener(Action<GameObject> callback)
        {
            RemoveEventListener<PointerDownEventHandler>(callback);
        }

        public void RemovePointerUpListener(Action<GameObject> callback)
        {
            RemoveEventListener<PointerUpEventHandler>(callback);
        }

        public void RemovePointerEnterListener(Action<GameObject> callback)
        {
            RemoveEventListener<PointerEnterEventHandler>(callback);
        }

        public void RemovePointerExitListener(Action<GameObject> callback)
        {
            RemoveEventListener<PointerExitEventHandler>(callback);
        }
    }
}
