/*
 * Drives a single drag through the drag-and-drop service with its raycast schema, then checks
 * where the item ends up and which callbacks fired. Setup builds a new container for each test. It
 * registers callbacks that store the last reported zone and the last returned item in fields, and
 * it places the item at (-3,0,0) under an origin transform and one zone at (3,1,0). Drag sends
 * begin, drag, an optional pointer enter on the zone, and end. It then ticks 30 frames so the
 * item's move finishes before the asserts run.
 */
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.Installers;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenject;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so tests that share the static
    /// EngineLoop never overlap.
    /// </summary>
    [Collection("EngineLoop")]
    public class DragAndDropTests
    {
        private IDragAndDropService _service;
        private Camera _camera;
        private GameObject _item;
        private GameObject _zone;
        private Transform _origin;
        /// <summary>
        /// Set only by the callbacks registered in Setup; each stays null if its callback never
        /// fires, which the away-from-zone test relies on.
        /// </summary>
        private IDropZone _changedZone;
        private IDragItem _returnedItem;

        private void Setup()
        {
            // Reset runs before anything is built, so the objects below are created on a freshly
            // reset engine loop.
            EngineLoop.Reset();
            var container = new DiContainer();
            DragAndDropInstaller.Install(container);
            _service = container.Resolve<IDragAndDropService>();
            _service.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(new GameObject("DragParent").transform);
            _service.RegisterInputChangedCallback((item, zone) => _changedZone = zone);
            _service.RegisterDragItemReturnedToOrigin(item => _returnedItem = item);

            var cameraObject = new GameObject("Camera");
            // The camera sits at z = -10, so the item and the zone at z = 0 lie in front of it
            // when points are turned into screen positions.
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            _camera = cameraObject.AddComponent<Camera>();
            _camera.orthographic = true;
            // PointerAt reads this raycaster back as the module of every pointer event's press
            // raycast.
            cameraObject.AddComponent<PhysicsRaycaster>();

            _origin = new GameObject("Origin").transform;
            _item = new GameObject("Item");
            _item.transform.SetParent(_origin);
            _item.transform.position = new Vector3(-3f, 0f, 0f);
            _service.RegisterDragItem<DefaultDragItem>(_item, "cat");

            _zone = new GameObject("Zone");
            _zone.transform.position = new Vector3(3f, 1f, 0f);
            _service.RegisterDropZone<DefaultDropZone>(_zone, null);
        }

        private PointerEventData PointerAt(Vector3 world)
        {
            // The pointer event uses the screen point of the given world position and names the
            // camera's PhysicsRaycaster as its raycast module.
            var raycast = new RaycastResult { module = _camera.GetComponent<PhysicsRaycaster>() };
            return new PointerEventData(EventSystem.current) { position = _camera.WorldToScreenPoint(world), pointerPressRaycast = raycast };
        }

        private void Drag(Vector3 to, bool overZone)
        {
            var item = _item.GetComponent<DefaultDragItem>();
            item.OnBeginDrag(PointerAt(_item.transform.position));
            item.OnDrag(PointerAt(to));
            if (overZone)
                _zone.GetComponent<DefaultDropZone>().OnPointerEnter(PointerAt(to));
            item.OnEndDrag(PointerAt(to));
            // Thirty frames give the item time to settle; the asserts allow only 0.01 of distance.
            for (int frame = 0; frame < 30; frame++)
                EngineLoop.Tick();
        }

        [Fact]
        public void AnItemDroppedOnAZoneTweensIntoItAndReportsTheNewInput()
        {
            Setup();

            // The drop point (2.5,1,0) is half a unit from the zone's position, yet the item must
            // end within 0.01 of (3,1,0), so it moves onto the zone itself.
            Drag(new Vector3(2.5f, 1f, 0f), overZone: true);

            Assert.True(Vector3.Distance(_zone.transform.position, _item.transform.position) < 0.01f);
            Assert.Same(_zone.transform, _item.transform.parent);
            Assert.Same(_zone.GetComponent<DefaultDropZone>(), _changedZone);
            // The only registered zone now holds the item, so every zone counts as filled.
            Assert.True(_service.AllRegisteredDropZonesFilled());
        }

        [Fact]
        public void AnItemDroppedAwayFromAnyZoneReturnsToItsOrigin()
        {
            Setup();

            // With no pointer enter, the item must be back at its starting point (-3,0,0) under
            // _origin, and no zone change may be reported.
            Drag(new Vector3(0f, -2f, 0f), overZone: false);

            Assert.True(Vector3.Distance(new Vector3(-3f, 0f, 0f), _item.transform.position) < 0.01f);
            Assert.Same(_origin, _item.transform.parent);
            Assert.Same(_item.GetComponent<DefaultDragItem>(), _returnedItem);
            Assert.Null(_changedZone);
            Assert.False(_service.AllRegisteredDropZonesFilled());
        }
    }
}
