/*
 * Public entry point that owns the registered drag items and drop zones and the schema instance
 * manager. Each item or zone is attached to a GameObject, either by reusing an existing component
 * of the exact requested type or by adding one through the Zenject container. It is then
 * initialised, wired to the manager's forwarders and given the service's current interactable
 * state. A schema must be registered before any item or zone raises an event, and before clearing,
 * cancelling or turning interactable off, because the manager throws without one.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.Exceptions;
using UnityEngine;
using Zenject;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService
{
    public class DragAndDropService : IDragAndDropService
    {
        /// <summary>
        /// Injected through InjectBindings. Schema creation, and adding new item or zone
        /// components, go through it, so the container must resolve the service before those calls
        /// run.
        /// </summary>
        private DiContainer _container;

        private DragAndDropSchemaInstanceManager _dragAndDropSchemaInstanceManager =
            new DragAndDropSchemaInstanceManager();

        private List<IDragItem> _registeredDragItems = new List<IDragItem>();
        private List<IDropZone> _registeredDropZones = new List<IDropZone>();

        /// <summary>
        /// {0} is the drop transform's name and {1} is the drop zone GameObject's name. The color
        /// tags are Unity rich text shown in the console.
        /// </summary>
        private const string WarningMessageInvalidDropZoneTransform =
            "dropTransform <color=lime>{0}</color> is not a child of the dropZoneGameObject <color=lime>{1}</color>. Falling back to <color=lime>{1}</color>'s base Transform instead";

        [Inject]
        private void InjectBindings(DiContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// The schema is initialised before it is handed to the manager, so the manager never
        /// forwards to an uninitialised schema. Registering again replaces and detaches the
        /// previous schema, while items and zones stay registered and start reporting to the new
        /// one.
        /// </summary>
        public void RegisterDragAndDropSchema<TDragAndDropSchema>(Transform dragParentTransform,
            SchemaConfigData schemaConfigData = null) where TDragAndDropSchema : IDragAndDropSchema
        {
            var type = typeof(TDragAndDropSchema);
            if (type.IsAbstract || type.IsInterface)
                throw new DragAndDropInvalidSchemaTypeInheritanceException(type);

            // A null result from the container or the as-cast is reported as an invalid schema
            // type.
            IDragAndDropSchema dragAndDropSchema = _container.Instantiate(type) as IDragAndDropSchema;
            if (dragAndDropSchema == null)
                throw new DragAndDropInvalidSchemaTypeException(type);

            dragAndDropSchema.Initialize(dragParentTransform, schemaConfigData);
            _dragAndDropSchemaInstanceManager.DragAndDropSchema = dragAndDropSchema;
        }

        public void UnregisterDragAndDropSchema()
        {
            _dragAndDropSchemaInstanceManager.DragAndDropSchema = null;
        }

        public void RegisterInputChangedCallback(Action<IDragItem, IDropZone> callback)
        {
            _dragAndDropSchemaInstanceManager.RegisterInputChangedCallback(callback);
        }

        public void RegisterDragItemReturnedToOrigin(Action<IDragItem> callback)
        {
            _dragAndDropSchemaInstanceManager.RegisterDragItemReturnedToOrigin(callback);
        }

        public void UnregisterInputChangedCallback(Action<IDragItem, IDropZone> callback)
        {
            _dragAndDropSchemaInstanceManager.UnregisterInputChangedCallback(callback);
        }

        public void UnregisterDragItemReturnedToOrigin(Action<IDragItem> callback)
        {
            _dragAndDropSchemaInstanceManager.UnregisterDragItemReturnedToOrigin(callback);
        }

        private bool _interactable = true;

        /// <summary>
        /// Changing the flag pushes it to every registered item and zone. Turning it off also
        /// cancels active drags, which throws when no schema is registered; by then the flag and
        /// the components have already been updated.
        /// </summary>
        public bool Interactable
        {
            get => _interactable;
            set
            {
                if (_interactable == value)
                    return;

                _interactable = value;

                foreach (IDragItem dragItem in _registeredDragItems)
                    dragItem.Interactable = _interactable;

                foreach (IDropZone dropZone in _registeredDropZones)
                    dropZone.Interactable = _interactable;

                if (!_interactable)
                    CancelActiveDrags();
            }
        }

        /// <summary>
        /// At most one DragItemBase may sit on the GameObject. If one exists, its runtime type must
        /// equal TDragItemType exactly, so a subclass is rejected, and it must not be registered
        /// already. If none exists, a new TDragItemType is added through the container so its
        /// injections run.
        /// </summary>
        public IDragItem RegisterDragItem<TDragItemType>(GameObject dragItemGameObject, string dragAnswer,
            DragItemData overwrittenDragItemData = null)
            where TDragItemType : DragItemBase
        {
            if (dragItemGameObject == null)
                throw new DragAndDropDragItemNullGameObjectException();

            var typeOfDragItem = typeof(TDragItemType);

            if (typeOfDragItem.IsAbstract || typeOfDragItem.IsInterface)
                throw new DragAndDropDragItemInvalidInheritanceException(typeOfDragItem);

            IDragItem dragItem;
            var dragItemComponents = dragItemGameObject.GetComponents<DragItemBase>();
            if (dragItemComponents.Length > 1)
                throw new DragAndDropDragItemMultiComponentRegistrationException(dragItemGameObject.name);

            if (dragItemComponents.Length == 1)
            {
                var existingDragItem = dragItemComponents[0];
                if (existingDragItem.GetType() != typeOfDragItem)
                    throw new DragAndDropDragItemTypeMismatchRegistrationException(dragItemGameObject.name,
                        existingDragItem.GetType(), typeOfDragItem);

                // Reusing the existing component lets an item placed in the scene, or one
                // unregistered earlier, be registered again.
                dragItem = existingDragItem;

                if (_registeredDragItems.Contains(dragItem))
                    throw new DragAndDropDragItemMultiRegistrationException(dragItemGameObject.name);
            }
            else
            {
                dragItem = _container.InstantiateComponent<TDragItemType>(dragItemGameObject);
            }

            // Init runs before callbacks are attached. The item then takes the service's current
            // interactable state.
            dragItem.Init(overwrittenDragItemData, dragAnswer);
            _dragAndDropSchemaInstanceManager.RegisterDragItemCallbacks(dragItem, true);
            dragItem.Interactable = Interactable;
            _registeredDragItems.Add(dragItem);

            return dragItem;
        }

        /// <summary>
        /// Both arrays are checked before the loop, but if RegisterDragItem fails partway through,
        /// the earlier items stay registered. Answers pair with GameObjects by index, and all items
        /// share overwrittenDragItemData.
        /// </summary>
        public IDragItem[] RegisterDragItems<TDragItemType>(GameObject[] dragItemGameObjects, string[] dragAnswers,
            DragItemData overwrittenDragItemData = null) where TDragItemType : DragItemBase
        {
            var registeredDragItems = new List<IDragItem>();

            if (dragItemGameObjects == null)
                throw new DragAndDropDragItemNullGameObjectException();

            if (dragAnswers == null || dragItemGameObjects.Length != dragAnswers.Length)
                throw new DragAndDropDragItemListAnswerMismatchException();

            for (var i = 0; i < dragItemGameObjects.Length; i++)
                registeredDragItems.Add(RegisterDragItem<TDragItemType>(dragItemGameObjects[i], dragAnswers[i],
                    overwrittenDragItemData));


            return registeredDragItems.ToArray();
        }

        /// <summary>
        /// Throws on a null or unknown item. It detaches the forwarders and disables the item, but
        /// the component stays on its GameObject so it can be registered again.
        /// </summary>
        public void UnregisterDragItem(IDragItem dragItem)
        {
            CheckDragItemRegistrationState(dragItem);
            _dragAndDropSchemaInstanceManager.RegisterDragItemCallbacks(dragItem, false);
            dragItem.Interactable = false;
            _registeredDragItems.Remove(dragItem);
        }

        /// <summary>
        /// Stops at the first item that fails the registration check, and items before it are
        /// already unregistered.
        /// </summary>
        public void UnregisterDragItems(IDragItem[] dragItems)
        {
            if (dragItems == null)
                throw new DragAndDropServiceNullDragItemRegistrationException();

            for (var i = 0; i < dragItems.Length; i++)
                UnregisterDragItem(dragItems[i]);
        }

        /// <summary>
        /// Follows the same component rules as RegisterDragItem. A dropTransform outside the zone's
        /// hierarchy is logged and replaced by null before Init. Transform.IsChildOf also accepts
        /// the zone's own transform.
        /// </summary>
        public IDropZone RegisterDropZone<TDropZoneType>(GameObject dropZoneGameObject,
            DropZoneData dropZoneData, Transform dropTransform = null) where TDropZoneType : DropZoneBase
        {
            if (dropZoneGameObject == null)
                throw new DragAndDropDropZoneNullGameObjectException();

            var typeOfDropZone = typeof(TDropZoneType);
            if (typeOfDropZone.IsAbstract || typeOfDropZone.IsInterface)
                throw new DragAndDropDropZoneInvalidInheritanceException(typeOfDropZone);

            IDropZone dropZone;
            var dropZoneComponents = dropZoneGameObject.GetComponents<DropZoneBase>();
            if (dropZoneComponents.Length > 1)
                throw new DragAndDropDropZoneMultiComponentRegistrationException(dropZoneGameObject.name);

            if (dropZoneComponents.Length == 1)
            {
                var existingDropZone = dropZoneComponents[0];
                if (existingDropZone.GetType() != typeOfDropZone)
                    throw new DragAndDropDropZoneTypeMismatchRegistrationException(dropZoneGameObject.name,
                        existingDropZone.GetType(), typeOfDropZone);

                dropZone = existingDropZone;

                if (_registeredDropZones.Contains(dropZone))
                    throw new DragAndDropDropZoneMultiRegistrationException(dropZoneGameObject.name);
            }
            else
            {
                dropZone = _container.InstantiateComponent<TDropZoneType>(dropZoneGameObject);
            }

            if (dropTransform != null)
            {
                if (!dropTransform.IsChildOf(dropZoneGameObject.transform))
                {
                    Debug.LogWarningFormat(WarningMessageInvalidDropZoneTransform, dropTransform.name,
                        dropZoneGameObject.name);
                    dropTransform = null;
                }
            }

            dropZone.Init(dropZoneData, dropTransform);
            _dragAndDropSchemaInstanceManager.RegisterDropZoneCallbacks(dropZone, true);
            dropZone.Interactable = Interactable;
            _registeredDropZones.Add(dropZone);

            return dropZone;
        }

        /// <summary>
        /// dropTransforms is optional, but when given it must match the GameObjects one to one by
        /// index. Every zone receives the same dropZoneData.
        /// </summary>
        public IDropZone[] RegisterDropZones<TDropZoneType>(GameObject[] dropZoneGameObjects, DropZoneData dropZoneData,
            Transform[] dropTransforms = null) where TDropZoneType : DropZoneBase
        {
            var registeredDragItems = new List<IDropZone>();

            if (dropZoneGameObjects == null)
                throw new DragAndDropDropZoneNullGameObjectException();

            if (dropTransforms != null && dropTransforms.Length != dropZoneGameObjects.Length)
                throw new DragAndDropDragItemListDropTransformMismatchException();

            for (var i = 0; i < dropZoneGameObjects.Length; i++)
            {
                var dropTransform = dropTransforms != null ? dropTransforms[i] : null;
                registeredDragItems.Add(RegisterDropZone<TDropZoneType>(dropZoneGameObjects[i], dropZoneData,
                    dropTransform));
            }

            return registeredDragItems.ToArray();
        }

        /// <summary>
        /// Mirrors UnregisterDragItem: check, detach the forwarders, disable, then drop from the
        /// list.
        /// </summary>
        public void UnregisterDropZone(IDropZone dropZone)
        {
            CheckDropZoneRegistrationState(dropZone);
            _dragAndDropSchemaInstanceManager.RegisterDropZoneCallbacks(dropZone, false);
            dropZone.Interactable = false;
            _registeredDropZones.Remove(dropZone);
        }

        public void UnregisterDropZones(IDropZone[] dragItems)
        {
            if (dragItems == null)
                throw new DragAndDropServiceDropZoneNullRegistrationException();

            for (var i = 0; i < dragItems.Length; i++)
                UnregisterDropZone(dragItems[i]);
        }

        /// <summary>
        /// Only detaches forwarders and empties both lists. Unlike the single unregister methods,
        /// it performs no checks and leaves Interactable unchanged on the components.
        /// </summary>
        public void UnregisterAllDragComponents()
        {
            for (var i = 0; i < _registeredDragItems.Count; i++)
            {
                _dragAndDropSchemaInstanceManager.RegisterDragItemCallbacks(_registeredDragItems[i], false);
            }

            _registeredDragItems.Clear();

            for (var i = 0; i < _registeredDropZones.Count; i++)
            {
                _dragAndDropSchemaInstanceManager.RegisterDropZoneCallbacks(_registeredDropZones[i], false);
            }

            _registeredDropZones.Clear();
        }

        /// <summary>
        /// Returns true for an empty list; otherwise it stops at the first zone that is not full.
        /// </summary>
        public bool AllRegisteredDropZonesFilled()
        {
            var result = true;
            for (var i = 0; i < _registeredDropZones.Count; i++)
            {
                if (_registeredDropZones[i].IsFull)
                    continue;

                result = false;
                break;
            }

            return result;
        }

        /// <summary>
        /// Passes a copy of the zone list, so the schema works on a snapshot. Throws if no schema
        /// is registered.
        /// </summary>
        public void ReturnPlacedDragItemsToOrigin(Action onComplete = null)
        {
            _dragAndDropSchemaInstanceManager.ClearDropZones(_registeredDropZones.ToArray(), onComplete);
        }

        public void CancelActiveDrags(Action onComplete = null)
        {
            _dragAndDropSchemaInstanceManager.CancelActiveDrags(onComplete);
        }

        /// <summary>
        /// Null is rejected before the Contains check so that the second exception can read the
        /// item's Name.
        /// </summary>
        private void CheckDragItemRegistrationState(IDragItem dragItem)
        {
            if (dragItem == null)
                throw new DragAndDropServiceNullDragItemRegistrationException();
            if (!_registeredDragItems.Contains(dragItem))
                throw new DragAndDropServiceDragItemUnregistrationException(dragItem.Name);
        }

        private void CheckDropZoneRegistrationState(IDropZone dropZone)
        {
            if (dropZone == null)
                throw new DragAndDropServiceDropZoneNullRegistrationException();


            if (!_registeredDropZones.Contains(dropZone))
                throw new DragAndDropServiceDropZoneUnregistrationException(dropZone.Name);
        }
    }
}
