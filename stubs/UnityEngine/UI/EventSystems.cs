// Stand-in for Unity's UnityEngine.EventSystems (uGUI package): event data, handler interfaces, ExecuteEvents, EventSystem, raycasters.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return _eventSystem != null ? _eventSystem.currentSelectedGameObject : null; }
            set { if (_eventSystem != null) _eventSystem.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public Camera pressEventCamera => pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null;
    }

    public struct RaycastResult
    {
        private GameObject _gameObject;
        public BaseRaycaster module;
        public float distance;
        public Vector2 screenPosition;

        public GameObject gameObject
        {
            get { return _gameObject; }
            set { _gameObject = value; }
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// Event data of another type makes this cast throw InvalidCastException, and null passes
        /// through to the handler; Unity throws ArgumentException for both.
        /// </summary>
        private static T Pointer<T>(BaseEventData data) => (T)(object)data;

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(Pointer<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(Pointer<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(Pointer<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(Pointer<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(Pointer<PointerEventData>(d));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(Pointer<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(Pointer<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(Pointer<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(Pointer<PointerEventData>(d));
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(Pointer<PointerEventData>(d));

        // The handlers of type T on the object: components that are active and enabled (plain components always).
        private static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy)
                return list;
            foreach (var component in target.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                    list.Add(handler);
            }
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                    return t.gameObject;
            }
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var handlerObject = GetEventHandler<T>(root);
            if (handlerObject != null)
                Execute(handlerObject, eventData, callbackFunction);
            return handlerObject;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        private GameObject _selected;

        // A scene in the editor always holds one; the stand-in makes one when the code asks and none is there.
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                    _current = Object.FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return _current;
            }
        }

        public GameObject currentSelectedGameObject => _selected;

        /// <summary>
        /// There is no OnDisable, so a disabled EventSystem stays current until it is destroyed;
        /// Unity stops treating it as current once it is disabled.
        /// </summary>
        private void OnEnable()
        {
            if (_current == null)
                _current = this;
        }

        /// <summary>
        /// Only stores the object; Unity also sends deselect to the old selection and select to the
        /// new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            _selected = selected;
        }

        // The host names the object under the pointer (UIInput): that object and the parents holding a raycast target
        // are the hits, nearest first; then the other raycast targets whose rectangle holds the pointer's position.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Every result leaves module null, so pressEventCamera stays null, and distance is
            // only the rank in the list (0, 1, 2 and so on), not a distance measured by a
            // raycaster as in Unity.
            raycastResults.Clear();
            var seen = new HashSet<GameObject>();
            var distance = 0f;
            if (UIInput.Hovered != null && UIInput.HoveredPosition == eventData.position)
            {
                for (var t = UIInput.Hovered.transform; t != null; t = t.parent)
                {
                    var graphic = t.GetComponent<UI.Graphic>();
                    var target = t == UIInput.Hovered.transform || (graphic != null && graphic.raycastTarget && graphic.isActiveAndEnabled);
                    if (target && seen.Add(t.gameObject) && UIInput.BlocksRaycasts(t.gameObject))
                        raycastResults.Add(new RaycastResult { gameObject = t.gameObject, distance = distance++, screenPosition = eventData.position });
                }
            }
            foreach (var graphic in UI.Graphic.RaycastTargetsAt(eventData.position))
            {
                if (seen.Add(graphic.gameObject))
                    raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject, distance = distance++, screenPosition = eventData.position });
            }
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        [System.Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public virtual Camera eventCamera => null;
    }

    public class PhysicsRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Null when the object has no Camera, where Unity falls back to Camera.main.
        /// </summary>
        public override Camera eventCamera => GetComponent<Camera>();
    }

    public class Physics2DRaycaster : PhysicsRaycaster { }
}
