/*
 * Builds a select-the-answer activity from a JSON layout and from sprites loaded through
 * addressables, then judges the learner's choice. OnInit loads the ImageProperties text into the
 * workspace data and then creates backgrounds, dropzones, answer items and highlight overlays in
 * that order, each through CreateGameObject. Data.TapMode picks one of two input paths. In drag
 * mode, items are registered with the drag-and-drop service and the dropzones judge the answer. In
 * tap mode, items get click listeners and the single tapped item is the answer. The game block
 * event toggles _interactable and the drag service, so the block raised by TriggerEvent stops
 * input until OnReset lifts it.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Services;
using CYDAVIK.ReadingWordLayouts;
using CYDAVIK.Template.SelectAnswerPretest.Interfaces;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using Zenject;

namespace CYDAVIK.Template.SelectAnswerPretest
{
    public class SelectAnswerPretestWorkspaceController : WorkspaceController<SelectAnswerPretestWorkspaceData>
    {
        #region Private Constants

        /// <summary>
        /// Addressable key of the JSON layout text, which OnInit loads under the round's label.
        /// </summary>
        private const string _imagePropertyKey = "ImageProperties";

        /// <summary>
        /// Sprite sorting orders: backgrounds count down from 0, so they stay under dropzones (1),
        /// answer items (2) and their highlight overlays (3).
        /// </summary>
        private const int _backgroundLayerOrder = 0;
        private const int _dropzoneLayerOrder = 1;
        private const int _draggableLayerOrder = 2;
        private const int _highlightLayerOrder = 3;

        private const float _dropzoneColliderDepth = -50.0f;
        /// <summary>
        /// Pause in milliseconds after the feedback voice-over ends.
        /// </summary>
        private const int _oneSecondDelay = 1000;

        #endregion


        #region Serialized Private Fields

        /// <summary>
        /// Parents for the created sprite objects; each object's local position comes straight from
        /// its entry's X and Y.
        /// </summary>
        [SerializeField]
        private Transform _backgroundParent;
        [SerializeField]
        private Transform _dropzoneParent;
        [SerializeField]
        private Transform _draggableParent;

        #endregion


        #region Private Fields

        /// <summary>
        /// Shared blocking flag: OnGameBlockEventTriggered listens to it, and TriggerEvent and
        /// OnReset raise it.
        /// </summary>
        private GameBlockEvent _gameBlockEvent = null;

        private IDragAndDropService _dragAndDropService = null;
        private AddressableLoader _addressableLoader = null;
        private ITemplatesAudioService _audioService = null;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider = null;
        private IRuntimeDataService _runtimeDataService = null;
        private ManipulativeRegistrationService _manipulativeRegistrationService = null;

        /// <summary>
        /// Tap mode's current choice; null means nothing is selected, which makes IsInputValid
        /// return false.
        /// </summary>
        private SelectAnswerPretestDraggable _tappedItem = null;
        /// <summary>
        /// Filled only in drag mode, so in tap mode every loop over it does nothing.
        /// </summary>
        private List<ISelectAnswerPretestItem> _dropzones = new List<ISelectAnswerPretestItem>();
        /// <summary>
        /// Answer items that highlight overlays can attach to; SetHighlights searches them by name.
        /// </summary>
        private List<ISelectAnswerPretestItem> _interactables = new List<ISelectAnswerPretestItem>();

        /// <summary>
        /// Gates the click handlers. It starts false and only a non-blocking game block event sets
        /// it true, so clicks are ignored until then.
        /// </summary>
        private bool _interactable = false;

        #endregion


        #region Public  Methods 


        /// <summary>
        /// Zenject method injection; stores the services that the rest of the controller uses.
        /// </summary>
        [Inject]
        public void InjectDependencies(GameBlockEvent gameBlockEvent,
            IDragAndDropService dragAndDropService,
            AddressableLoader contentLoaderService,
            ITemplatesAudioService audioService,
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            IRuntimeDataService runtimeDataService,
            ManipulativeRegistrationService manipulativeRegistrationService
       )
        {
            _gameBlockEvent = gameBlockEvent;

            _dragAndDropService = dragAndDropService;
            _addressableLoader = contentLoaderService;
            _audioService = audioService;
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _runtimeDataService = runtimeDataService;
            _manipulativeRegistrationService = manipulativeRegistrationService;
        }

        #endregion


        #region WorkspaceController Overrides

        protected override async UniTask OnInit()
        {
            // Registered first so that blocking events raised later reach
            // OnGameBlockEventTriggered.
            _gameBlockEvent.Register(OnGameBlockEventTriggered);

            // 2D physics raycasters on both camera layers let pointer events hit the dragged items
            // and the activity sprites.
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Drag2DOrthographic", PhysicsRaycasterType.Raycaster2D);
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Activity2DOrthographic", PhysicsRaycasterType.Raycaster2D);

            // The schema and callbacks are registered before SetDropzones and SetDraggables
            // register their items with the service.
            if (!Data.TapMode)
            {
                // Setting the Draggable Layer
                Transform dragLayer = _cameraUtilitiesProvider.GetRootParentTransformForCameraLayer("Drag2DOrthographic");
                _dragAndDropService.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(dragLayer, new RaycastSchemaConfiguration()
                {
                    DragItemsFromInitialPointerPosition = true
                });
                _dragAndDropService.RegisterInputChangedCallback(OnViewInputChange);
                _dragAndDropService.RegisterDragItemReturnedToOrigin(ItemReturned);
            }

            // Setting the Image Properties
            TextAsset propertyData = await _addressableLoader.LoadAssetAsync<TextAsset>(_imagePropertyKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
            Data.DeserializeImageProperty(propertyData.text);

            // Highlights come last because they are parented to items that the earlier steps
            // collected in _interactables and _dropzones. In tap mode no dropzones are built.
            await SetBackgrounds();
            if (!Data.TapMode)
            {
                await SetDropzones();
            }
            await SetDraggables();
            await SetHighlights();
        }

        protected override async UniTask OnDeinit()
        {
            // Undoes OnInit's raycasters, drag registrations and event listener, then waits until
            // the end of the frame before returning.
            _cameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer("Drag2DOrthographic");
            _cameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer("Activity2DOrthographic");

            if (!Data.TapMode)
            {
                _dragAndDropService.UnregisterAllDragComponents();
            }

            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
            await UniTask.WaitForEndOfFrame();
        }

        #endregion


        #region Private Methods 


        /// <summary>
        /// Helper Method to Set Backgrounds
        /// </summary>
        /// <returns></returns>
        private async UniTask SetBackgrounds()
        {
            // Each background gets one lower sort order than the one before. With three entries
            // they draw at 0, -1 and -2, so earlier entries cover later ones.
            int currentLayerOrder = _backgroundLayerOrder;
            foreach (PhotoshopData data in Data.ImageProperties.Backgrounds)
            {
                GameObject obj = await CreateGameObject(data, _backgroundParent, currentLayerOrder);
                currentLayerOrder--;
                // Only backgrounds with an audio key become clickable. They get a collider for
                // hits and a component that holds the key for OnBackgroundObjectClicked.
                if (!string.IsNullOrEmpty(data.AudioAddressableKey) && obj != null)
                {

                    BoxCollider col = obj.AddComponent<BoxCollider>();
                    SelectAnswerPretestInteractable item = obj.AddComponent<SelectAnswerPretestInteractable>();
                    item.Setup(data);

                    // Register to the object click listener
                    _manipulativeRegistrationService.RegisterGameObjectAsManipulative(obj).AddClickListener(OnBackgroundObjectClicked);
                }
            }
        }

        /// <summary>
        /// Helper Method to Set Dropzones
        /// </summary>
        /// <returns></returns>
        private async UniTask SetDropzones()
        {
            // A failed creation returns null and is skipped, so _dropzones may hold fewer entries
            // than the data list.
            foreach (PhotoshopData data in Data.ImageProperties.Dropzones)
            {
                GameObject obj = await CreateGameObject(data, _dropzoneParent, _dropzoneLayerOrder);
                if (obj != null)
                {

                    // Note: dropzone is too close to the camera, so I've hacked in a new depth location
                    BoxCollider col = obj.AddComponent<BoxCollider>();
                    col.size = new Vector3(col.size.x, col.size.y, _dropzoneColliderDepth);

                    // Register dropzone with the outside system
                    SelectAnswerPretestDropzone dropzone = obj.AddComponent<SelectAnswerPretestDropzone>();
                    dropzone.Setup(data);

                    // Registered as a 3D-collider drop zone to match the BoxCollider added above.
                    DropZoneData dropZoneData = new DropZoneData();
                    dropZoneData.DragDropColliderType = DragDropColliderType.Collider_3D;
                    _dragAndDropService.RegisterDropZone<SelectAnswerPretestDropzone>(dropzone.GameObject, dropZoneData, dropzone.transform);
                    _dropzones.Add(dropzone);
                }
            }
        }

        /// <summary>
        /// Helper Method to Set Draggables
        /// </summary>
        /// <returns></returns>
        private async UniTask SetDraggables()
        {
            // Distractors and correct answers are built the same way, except that correct answers
            // also set IsCorrect = true, which IsCorrect() reads for the tapped item.
            foreach (PhotoshopData distractorData in Data.ImageProperties.Distractors)
            {
                PhotoshopData data = distractorData;
                GameObject obj = await CreateGameObject(data, _draggableParent, _draggableLayerOrder);
                if (obj != null)
                {
                    BoxCollider col = obj.AddComponent<BoxCollider>();

                    SelectAnswerPretestDraggable draggable = obj.AddComponent<SelectAnswerPretestDraggable>();
                    draggable.Setup(data);
                    // Drag mode plays the item's audio when a drag starts; tap mode instead routes
                    // clicks to OnObjectClicked for selection.
                    if (!Data.TapMode)
                    {                       
                        draggable.RegisterOnDragBeginCallback(OnDraggableBeginDrag);
                        _dragAndDropService.RegisterDragItem<SelectAnswerPretestDraggable>(draggable.GameObject, null);
                    }
                    else
                    {
                        _manipulativeRegistrationService.RegisterGameObjectAsManipulative(draggable.GameObject).AddClickListener(OnObjectClicked);
                    }

                    _interactables.Add(draggable);
                }
            }
            foreach (PhotoshopData correctAnswerData in Data.ImageProperties.CorrectAnswers)
            {
                PhotoshopData data = correctAnswerData;
                GameObject obj = await CreateGameObject(data, _draggableParent, _draggableLayerOrder);
                if (obj != null)
                {
                    BoxCollider col = obj.AddComponent<BoxCollider>();

                    SelectAnswerPretestDraggable draggable = obj.AddComponent<SelectAnswerPretestDraggable>();
                    draggable.Setup(data);
                    draggable.IsCorrect = true;
                    if (!Data.TapMode)
                    {
                        draggable.RegisterOnDragBeginCallback(OnDraggableBeginDrag);
                        _dragAndDropService.RegisterDragItem<SelectAnswerPretestDraggable>(draggable.GameObject, null);
                        _interactables.Add(draggable);
                    }
                    else
                    {
                        _manipulativeRegistrationService.RegisterGameObjectAsManipulative(draggable.GameObject).AddClickListener(OnObjectClicked);
                    }

                    _interactables.Add(draggable);
                }
            }
        }

        /// <summary>
        /// Helper Method to Set Highlights
        /// </summary>
        /// <returns></returns>
        private async UniTask SetHighlights()
        {
            // Union keeps each item once. Find returns the first item whose Name equals the
            // overlay entry's name, and entries with no match are skipped.
            List<ISelectAnswerPretestItem> combinedList = _interactables.Union(_dropzones).ToList();
            ISelectAnswerPretestItem found;

            // Each of the four overlay lists may be missing from the JSON, in which case it stays
            // null and is skipped. Each overlay is parented to its item, placed by that item
            // relative to itself, handed to the item and hidden until the item shows it.
            if (Data.ImageProperties.Highlights != null)
            {
                foreach (PhotoshopData data in Data.ImageProperties.Highlights)
                {
                    found = combinedList.Find(item => item.Name == data.Name);
                    if (found != null)
                    {
                        GameObject highlight = await CreateGameObject(data, found.GameObject.transform, _highlightLayerOrder);
                        if (highlight == null) continue;
                        highlight.transform.localPosition = found.CalculateLocalPositionFromData(data, _highlightLayerOrder);
                        found.SetHighlight(highlight);
                        highlight.SetActive(false);
                    }
                }
            }

            if (Data.ImageProperties.SelectHighlights != null)
            {
                foreach (PhotoshopData data in Data.ImageProperties.SelectHighlights)
                {
                    found = combinedList.Find(item => item.Name == data.Name);
                    if (found != null)
                    {
                        GameObject highlight = await CreateGameObject(data, found.GameObject.transform, _highlightLayerOrder);
                        if (highlight == null) continue;
                        highlight.transform.localPosition = found.CalculateLocalPositionFromData(data, _highlightLayerOrder);
                        found.SetSelectHighlight(highlight);
                        highlight.SetActive(false);
                    }
                }
            }

            if (Data.ImageProperties.CAHighlights != null)
            {
                foreach (PhotoshopData data in Data.ImageProperties.CAHighlights)
                {
                    found = combinedList.Find(item => item.Name == data.Name);
                    if (found != null)
                    {
                        GameObject highlight = await CreateGameObject(data, found.GameObject.transform, _highlightLayerOrder);
                        if (highlight == null) continue;
                        highlight.transform.localPosition = found.CalculateLocalPositionFromData(data, _highlightLayerOrder);
                        found.SetCAHighlight(highlight);
                        highlight.SetActive(false);
                    }
                }
            }

            if (Data.ImageProperties.WAHighlights != null)
            {
                foreach (PhotoshopData data in Data.ImageProperties.WAHighlights)
                {
                    found = combinedList.Find(item => item.Name == data.Name);
                    if (found != null)
                    {
                        GameObject highlight = await CreateGameObject(data, found.GameObject.transform, _highlightLayerOrder);
                        if (highlight == null) continue;
                        highlight.transform.localPosition = found.CalculateLocalPositionFromData(data, _highlightLayerOrder);
                        found.SetWAHighlight(highlight);
                        highlight.SetActive(false);
                    }
                }
            }


        }

        /// <summary>
        /// Helper Method to Load Images
        /// </summary>
        /// <param name="data"></param>
        /// <param name="parent"></param>
        /// <param name="layerOrder"></param>
        /// <returns></returns>
        private async UniTask<GameObject> CreateGameObject(PhotoshopData data, Transform parent, int layerOrder)
        {
            // Any failure, whether in loading or in building, is logged and turned into null,
            // which every caller checks before using the result.
            try
            {
                Sprite sprite = await _addressableLoader.LoadAssetAsync<Sprite>(data.ImageAddressableKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                // The object is named after its entry, which lets SetHighlights match overlays to
                // items by Name.
                GameObject newObj = new GameObject(data.Name, new Type[] { typeof(SpriteRenderer) });

                newObj.transform.SetParent(parent);
                // Placed on the activity camera layer so the 2D raycaster added in OnInit can hit
                // it.
                _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity2DOrthographic", newObj);

                SpriteRenderer renderer = newObj.GetComponent<SpriteRenderer>();
                renderer.sprite = sprite;
                renderer.sortingOrder = layerOrder;

                // Coordinates are used as given in the parent's local space; z is 0, so drawing
                // order depends on sortingOrder.
                newObj.transform.localPosition = new Vector3(data.X, data.Y, 0.0f);

                return newObj;
            }
            catch (Exception)
            {
                Debug.LogError("Background failed to load: " + data.ImageAddressableKey);
            }

            return null;
        }

        #endregion


        #region Overrides

        /// <summary>
        /// Drag mode needs every dropzone to be full, which is true when there are none. Tap mode
        /// needs a selected item.
        /// </summary>
        public override bool IsInputValid()
        {
            if (!Data.TapMode)
            {
                foreach (ISelectAnswerPretestItem dropzone in _dropzones)
                {
                    if (!((SelectAnswerPretestDropzone)dropzone).IsFull)
                    {
                        return false;
                    }
                }
            }
            else
            {
                return _tappedItem != null;
            }

            return true;
        }

        /// <summary>
        /// Drag mode is correct only when every dropzone reports IsCorrect. Tap mode is correct
        /// when the selected item is a correct answer, and having nothing selected counts as wrong.
        /// </summary>
        public override bool IsCorrect()
        {
            if (!Data.TapMode)
            {
                foreach (ISelectAnswerPretestItem dropzone in _dropzones)
                {
                    if (!((SelectAnswerPretestDropzone)dropzone).IsCorrect)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (_tappedItem == null || !_tappedItem.IsCorrect)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Clears the answer state for another try. It then raises a non-blocking event, which the
        /// handler registered in OnInit turns back into enabled input.
        /// </summary>
        public async override UniTask OnReset()
        {
            if (!Data.TapMode)
            {
                foreach (ISelectAnswerPretestItem item in _dropzones)
                {
                    ((SelectAnswerPretestDropzone)item).RemoveDragItem(null);
                }
            }
            else
            {
                if (_tappedItem != null)
                {
                    _tappedItem.Highlight(HighlightState.None);
                    _tappedItem = null;
                }

            }
            _gameBlockEvent.RaiseEvent(false);
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// When isBlocking is true, dragging and the click handlers both stop; when it is false,
        /// both are re-enabled.
        /// </summary>
        protected void OnGameBlockEventTriggered(bool isBlocking)
        {
            if (!Data.TapMode)
            {
                _dragAndDropService.Interactable = !isBlocking;
            }
            _interactable = !isBlocking;
        }

        /// <summary>
        /// Forwards any drag or drop change to the base controller as an input change.
        /// </summary>
        protected void OnViewInputChange(IDragItem arg1, IDropZone arg2)
        {
            InvokeOnInputChange(null);
        }

        /// <summary>
        /// Moves a returned item back onto the activity camera layer that CreateGameObject put it
        /// on.
        /// </summary>
        protected void ItemReturned(IDragItem arg1)
        {
            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity2DOrthographic", ((MonoBehaviour)arg1).gameObject);
        }
     
        /// <summary>
        /// Plays the item's own audio under the round label when a drag starts. Any exception,
        /// including one from the cast giving null, is only logged as a warning, so the drag goes
        /// on.
        /// </summary>
        private void OnDraggableBeginDrag(IDragItem item, PointerEventData evt)
        {
            try
            {
                if (!string.IsNullOrEmpty((item as SelectAnswerPretestDraggable).AudioAddressableKey))
                {
                    _audioService.PlayAudio((item as SelectAnswerPretestDraggable).AudioAddressableKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                }
            }
            catch (Exception)
            {
                Debug.LogWarning("Failed to Play Draggable Audio " + item.Name);
            }
        }

         /// <summary>
        /// Called when an object is clicked, select only one object to be correct answer
        /// </summary>
        /// <param name="clickedObject">Returns clicked object context.</param>
        private void OnObjectClicked(GameObject clickedObject)
        {
            // Ignored while input is blocked.
            if (!_interactable)
                return;
            SelectAnswerPretestDraggable draggable = clickedObject.GetComponent<SelectAnswerPretestDraggable>();
            if (draggable != null)
            {
                // Trace: with nothing selected, tapping A highlights it and selects it. Tapping A
                // again makes isSelecting false; A is highlighted, then cleared below because it
                // is still _tappedItem, so it ends up deselected. Tapping B while A is selected
                // highlights B, clears A and selects B.
                bool isSelecting = _tappedItem != draggable;

                // highlight the clicked graphic
                draggable.Highlight(HighlightState.Select);

                _audioService.PlayAudio("SFXSelectAnswerPretest_Selection");
                if (_tappedItem != null)
                {
                    _tappedItem.Highlight(HighlightState.None);
                }

                if (isSelecting)
                {
                    _tappedItem = draggable;

                    try
                    {
                        if (!string.IsNullOrEmpty(_tappedItem.AudioAddressableKey))
                        {
                            _audioService.PlayAudio(_tappedItem.AudioAddressableKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                        }    
                    }
                    catch (Exception)
                    {
                        Debug.LogWarning("Failed to Play Draggable Audio " + _tappedItem.Name);
                    }
                  
                }
                else
                {
                    _tappedItem = null;
                }
                // Raised on every tap so the base controller sees the new selection state.
                InvokeOnInputChange(null);
            }
        }

        private void OnBackgroundObjectClicked(GameObject clickedObject)
        {
            if (!_interactable)
                return;
            try
            {
                // Only backgrounds with an audio key received this component and listener in
                // SetBackgrounds.
                SelectAnswerPretestInteractable interactable = clickedObject.GetComponent<SelectAnswerPretestInteractable>();

                _audioService.PlayAudio(interactable.AudioAddressableKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
            }
            catch (Exception)
            {
                Debug.LogWarning("Failed to Play Draggable Audio " + clickedObject.name);
            }
        }
        #endregion

        #region Triggers

        public async override UniTask TriggerEvent(string eventName)
        {
            // Input is blocked for every event name, including names not matched below. Within
            // this class, only OnReset lifts the block.
            _gameBlockEvent.RaiseEvent(true);
            switch (eventName)
            {
                // All four feedback events play the same voice-over.
                case "CorrectAnswerFeedback":
                case "WrongAnswerFeedbackOne":
                case "WrongAnswerFeedbackTwo":
                case "WrongAnswerFeedbackThree":
                    await FeedbackSequence();
                    break;
            }
        }

        /// <summary>
        /// Applies the highlight to each dropzone's attached item in drag mode, or to the tapped
        /// item in tap mode.
        /// </summary>
        private void Highlight(bool on, Color color)
        {
            if (!Data.TapMode)
            {
                foreach (ISelectAnswerPretestItem dropzone in _dropzones)
                {
                    ((SelectAnswerPretestDropzone)dropzone).HighlightAttached(on, color);
                }
            }
            else
            {
                if (_tappedItem != null)
                {
                    _tappedItem.Highlight(on, color);
                }
            }
        }

        /// <summary>
        /// Same routing as the overload above, but driven by a HighlightState.
        /// </summary>
        private void Highlight(HighlightState state)
        {
            if (!Data.TapMode)
            {
                foreach (ISelectAnswerPretestItem dropzone in _dropzones)
                {
                    ((SelectAnswerPretestDropzone)dropzone).HighlightAttached(state);
                }
            }
            else
            {
                if (_tappedItem != null)
                {
                    _tappedItem.Highlight(state);
                }
            }
        }

        #endregion

        #region Sequences
        /// <summary>
        /// Does nothing when FeedbackVO is empty. Otherwise it waits for the voice-over to finish
        /// and then one more second before TriggerEvent completes.
        /// </summary>
        private async UniTask FeedbackSequence()
        {
            if (!string.IsNullOrEmpty(Data.FeedbackVO))
            {
                await _audioService.PlayAudioUntilDone(Data.FeedbackVO, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                await UniTask.Delay(_oneSecondDelay);
            }
        }
        #endregion
    }
}
