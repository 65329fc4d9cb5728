// Stand-in for the input module of Unity's uGUI: the host delivers taps and drags on named objects through it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    internal static class UIInput
    {
        private const int DragSteps = 6;
        private static PointerEventData _press;
        private static readonly List<GameObject> _entered = new List<GameObject>();

        // The object under the pointer while the host's gesture runs, for EventSystem.RaycastAll.
        internal static GameObject Hovered { get; private set; }
        internal static Vector2 HoveredPosition { get; private set; }

        // An active object by name, or by path ("Canvas/Panel/Button", a path may start anywhere in the tree).
        internal static GameObject FindByName(string name)
        {
            GameObject found = null;
            foreach (var transform in Object.FindObjectsOfType<Transform>())
            {
                if (transform.gameObject.activeInHierarchy && PathEndsWith(transform, name) && (found == null || Depth(transform) < Depth(found.transform)))
                    found = transform.gameObject;
            }
            return found;
        }

        // Typing: the text of the input field on target (or under it) becomes text, when it takes input.
        internal static bool Type(GameObject target, string text)
        {
            var field = Reachable(target) ? target.GetComponentInChildren<TMPro.TMP_InputField>() : null;
            if (field == null || !field.IsActive() || !field.IsInteractable())
                return false;
            field.text = text;
            return true;
        }

        // A tap: enter, down, one frame, up, click, exit. False when the object can't be reached or nothing on it or its parents handles a press.
        internal static bool Click(GameObject target)
        {
            if (!PointerDown(target))
                return false;
            EngineLoop.Tick();
            return PointerUp(target);
        }

        // False when the object is inactive or a CanvasGroup above it does not block raycasts.
        internal static bool PointerDown(GameObject target)
        {
            if (!Reachable(target))
                return false;
            var data = NewData(target, ScreenPositionOf(target));
            _press = data;
            MoveTo(target, data);
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            return true;
        }

        // Releases the pointer over target (the pressed object when null).
        internal static bool PointerUp(GameObject target)
        {
            var data = _press ?? NewData(target, ScreenPositionOf(target));
            target = target ? target : data.pointerCurrentRaycast.gameObject;
            if (target == null)
            {
                Leave();
                return false;
            }
            data.position = ScreenPositionOf(target);
            data.pointerCurrentRaycast = Hit(target, data.position);
            var handled = Release(target, data);
            Leave();
            return handled;
        }

        // A drag of item from screen point from to screen point to, released over dropTarget; one frame per step.
        internal static bool Drag(GameObject item, GameObject dropTarget, Vector2 from, Vector2 to)
        {
            if (!Reachable(item))
                return false;
            var data = NewData(item, from);
            _press = data;
            MoveTo(item, data);
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(item, data, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(item);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(item);
            if (data.pointerDrag == null)
            {
                Release(item, data);
                Leave();
                return false;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            EngineLoop.Tick();
            for (var step = 1; step <= DragSteps; step++)
            {
                var position = Vector2.Lerp(from, to, (float)step / DragSteps);
                data.delta = position - data.position;
                data.position = position;
                Input.SetMouse(position, 0, true); // the pointer that drags is the mouse, its button held
                var over = step * 2 > DragSteps && dropTarget != null ? dropTarget : item;
                data.pointerCurrentRaycast = Hit(over, position);
                if (step == 1)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                    if (data.pointerPress != data.pointerDrag)
                    {
                        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                        data.pointerPress = null;
                    }
                }
                MoveTo(over, data);
                if (data.pointerDrag != null)
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                EngineLoop.Tick();
            }
            Input.SetMouse(to, 0, false);
            var handled = Release(dropTarget ? dropTarget : item, data);
            Leave();
            return handled;
        }

        // Up on the pressed object, click when released over it, drop and end of drag; as Unity's input module.
        private static bool Release(GameObject over, PointerEventData data)
        {
            var handled = false;
            if (data.pointerPress != null)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                if (data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
                    handled |= ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                handled = true;
            }
            if (data.pointerDrag != null && data.dragging)
            {
                handled |= ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler) != null;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                handled = true;
            }
            data.pointerPress = null;
            data.pointerDrag = null;
            data.dragging = false;
            return handled;
        }

        // Enter for the new object and its parents not already entered, exit for those left (like Unity's hover chain).
        private static void MoveTo(GameObject over, PointerEventData data)
        {
            var chain = new List<GameObject>();
            for (var t = over != null ? over.transform : null; t != null; t = t.parent)
                chain.Add(t.gameObject);
            for (var i = 0; i < _entered.Count; i++)
            {
                if (!chain.Contains(_entered[i]))
                    ExecuteEvents.Execute(_entered[i], data, ExecuteEvents.pointerExitHandler);
            }
            data.pointerEnter = over;
            foreach (var go in chain)
            {
                if (!_entered.Contains(go))
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
            }
            _entered.Clear();
            _entered.AddRange(chain);
            Hovered = over;
            HoveredPosition = data.position;
        }

        // The finger leaves the screen: exit for every entered object.
        private static void Leave()
        {
            var data = _press ?? new PointerEventData(EventSystem.current);
            foreach (var go in _entered)
            {
                if (go != null)
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            }
            data.pointerEnter = null;
            _entered.Clear();
            _press = null;
            Hovered = null;
        }

        private static PointerEventData NewData(GameObject target, Vector2 position)
        {
            var raycast = Hit(target, position);
            return new PointerEventData(EventSystem.current)
            {
                pointerId = 0,
                button = PointerEventData.InputButton.Left,
                position = position,
                pressPosition = position,
                pointerCurrentRaycast = raycast,
                pointerPressRaycast = raycast,
            };
        }

        private static RaycastResult Hit(GameObject target, Vector2 position)
        {
            var canvas = target != null ? target.GetComponentInParent<Canvas>() : null;
            var raycaster = canvas != null ? canvas.GetComponent<BaseRaycaster>() : null;
            // Where no canvas raycaster takes it, a physics raycaster whose camera sees the object's layer (one holding it first).
            if (raycaster == null && target != null)
                raycaster = Object.FindObjectsOfType<PhysicsRaycaster>().Where(r => r.isActiveAndEnabled && r.eventCamera != null
                    && (r.eventCamera.cullingMask & (1 << target.layer)) != 0).OrderByDescending(r => target.transform.IsChildOf(r.transform)).FirstOrDefault();
            return new RaycastResult { gameObject = target, module = raycaster, screenPosition = position };
        }

        // An active object that no CanvasGroup up its parents keeps from raycasts.
        private static bool Reachable(GameObject target)
        {
            return target != null && target.activeInHierarchy && BlocksRaycasts(target) && HasLiveCollider(target);
        }

        // A physics raycaster only hits enabled colliders: an object whose colliders are all switched off takes no tap.
        private static bool HasLiveCollider(GameObject target)
        {
            var colliders = target.GetComponents<Collider>();
            var colliders2D = target.GetComponents<Collider2D>();
            return colliders.Length + colliders2D.Length == 0 || colliders.Any(c => c.enabled) || colliders2D.Any(c => c.enabled);
        }

        internal static bool BlocksRaycasts(GameObject target)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.blocksRaycasts)
                        return false;
                    if (group.ignoreParentGroups)
                        return true;
                }
            }
            return true;
        }

        // The object's centre on the screen: its world position through the camera that shows it (none for overlay UI).
        internal static Vector2 ScreenPositionOf(GameObject target)
        {
            if (target == null)
                return Vector2.zero;
            var canvas = target.transform is RectTransform ? target.GetComponentInParent<Canvas>()?.rootCanvas : null; // a nested canvas draws as its root does
            var camera = canvas == null ? SceneCamera(target) : canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            var rect = target.transform as RectTransform;
            var centre = rect != null ? rect.TransformPoint(rect.rect.center) : target.transform.position;
            return RectTransformUtility.WorldToScreenPoint(camera, centre);
        }

        // A world object is seen by the main camera, or by the camera of its own hierarchy when that has one (a game's entity brings its camera).
        private static Camera SceneCamera(GameObject target)
        {
            var main = Camera.main;
            var own = target.transform.root.GetComponentsInChildren<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
            return own == null || main != null && main.transform.root == target.transform.root ? main : own;
        }

        private static bool PathEndsWith(Transform transform, string path)
        {
            var names = path.Split('/');
            for (var i = names.Length - 1; i >= 0; i--, transform = transform.parent)
            {
                if (transform == null || transform.name != names[i])
                    return false;
            }
            return true;
        }

        private static int Depth(Transform transform)
        {
            var depth = 0;
            for (; transform.parent != null; transform = transform.parent)
                depth++;
            return depth;
        }
    }
}
