/*
 * Builds a word-association activity from layout data loaded through addressables, then checks the
 * player's answer and plays feedback for it. OnInit sets up raycasters and, outside TapMode, a
 * drag-and-drop schema. It then loads and deserializes the ImageProperties text asset and builds
 * backgrounds, dropzones (drag mode only), draggables and highlights, in that order. In drag mode
 * the answer is what sits in the dropzones; in tap mode it is the single item held in _tappedItem.
 * TriggerEvent raises the game block event, which turns input off through
 * OnGameBlockEventTriggered, and OnReset raises it with false again. _dropzones and _interactables
 * are filled during setup and read by validation, reset and feedback.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Services;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.WordLayouts.Widgets.WordAssociation.Interfaces;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.WordAssociation {
    /// <summary>
    /// Data supplies TapMode, and after OnInit deserializes the layout text it also supplies
    /// ImageProperties, which every setup method reads.
    /// </summary>
    public class WordAssociationWorkspaceController : WorkspaceController<WordAssociationWorkspaceData> {
        
        #region FIELDS
        /// <summary>
        /// Addressable key of the layout text asset; it is loaded together with the runtime round
        /// label, like every sprite and clip this class loads.
        /// </summary>
        private const string _imagePropertyKey = "ImageProperties";
        private const int _backgroundLayerOrder = 0;
        /// <summary>
        /// Values for SpriteRenderer.sortingOrder, where higher draws on top: highlights (3) over
        /// draggables (2) over dropzones (1). Backgrounds don't use a fixed value; SetBackgrounds
        /// counts down from 0.
        /// </summary>
        private const int _dropzoneLayerOrder = 1;
        private const int _draggableLayerOrder = 2;
        private const int _highlightLayerOrder = 3;
        /// <summary>
        /// Replaces only the z size of each dropzone's BoxCollider in SetDropzones; x and y keep
        /// the size Unity fitted to the sprite bounds when the collider was added.
        /// </summary>
        private const float _dropzoneColliderDepth = -50f;

        private readonly Color _highlightColor = Color.cyan;
        private readonly Color _correctHighlightColor = Color.green;
        private readonly Color _incorrectHighlightColor = Color.red;

        [SerializeField] private Transform _backgroundParent;
        [SerializeField] private Transform _dropzoneParent;
        [SerializeField] private Transform _draggableParent;
        [SerializeField] private Transform _highlightParent;

        /// <summary>
        /// Filled only by SetDropzones, which runs only in drag mode, so the list stays empty in
        /// tap mode; every entry is a WordAssociationDropzone and is cast back to that type.
        /// </summary>
        private List<IWordAssociationItem> _dropzones = new List<IWordAssociationItem>();
        /// <summary>
        /// Holds every built draggable, distractors first and then correct answers; only the
        /// correct ones have IsCorrect set to true.
        /// </summary>
        private List<IWordAssociationItem> _interactables = new List<IWordAssociationItem>();

        private GameBlockEvent _gameBlockEvent;
        private IDragAndDropService _dragAndDropService;
        private AddressableLoader _addressableLoader;
        private ITemplatesAudioService _audioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        private IRuntimeDataService _runtimeDataService;
        private ManipulativeRegistrationService _manipulativeRegistrationService;
        /// <summary>
        /// Mirrors the game block event: false while feedback blocks input, and both click handlers
        /// return early while it is false.
        /// </summary>
        private bool _interactable = true;
        /// <summary>
        /// Tap mode's answer: the item last selected, or null before any tap, after the selected
        /// item is tapped again, and after OnReset.
        /// </summary>
        private WordAssociationDraggable _tappedItem;
        /// <summary>
        /// Millisecond values passed to UniTask.Delay between feedback clips.
        /// </summary>
        private const int _halfSecondDelay = 500;
        private const int _oneSecondDelay = 1000;
        #endregion

        #region INITIALIZATION
        /// <summary>
        /// Only stores the bound services; OnInit, OnDeinit and the handlers use these fields
        /// without null checks.
        /// </summary>
        [Inject]
        public void InjectDependencies(GameBlockEvent gameBlockEvent, IDragAndDropService dragAndDropService, AddressableLoader contentLoaderService, ITemplatesAudioService audioService,
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider, IRuntimeDataService runtimeDataService, ManipulativeRegistrationService manipulativeRegistrationService) {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _addressableLoader = contentLoaderService;
            _audioService = audioService;
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _runtimeDataService = runtimeDataService;
            _manipulativeRegistrationService = manipulativeRegistrationService;
        }
        protected override async UniTask OnInit() {
            _gameBlockEvent.Register(OnGameBlockEventTriggered);
            // The 2D physics raycasters let pointer events reach the colliders built below;
            // OnDeinit removes every raycaster from the same two layers.
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Drag2DOrthographic", PhysicsRaycasterType.Raycaster2D);
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Activity2DOrthographic", PhysicsRaycasterType.Raycaster2D);

            // Tap mode never touches the drag-and-drop service; OnDeinit and
            // OnGameBlockEventTriggered repeat this TapMode check so they don't call a service
            // that was never set up.
            if (!Data.TapMode) {
                // The schema is rooted at the Drag2DOrthographic layer's root, while built objects
                // live on Activity2DOrthographic, which ItemReturned restores.
                var root = _cameraUtilitiesProvider.GetRootParentTransformForCameraLayer("Drag2DOrthographic");
                var schemaConfigData = new RaycastSchemaConfiguration { DragItemsFromInitialPointerPosition = true };
                _dragAndDropService.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(root, schemaConfigData);

                // Any drop or removal reported by the service is forwarded as an input change, and
                // items that go back to their origin are put back on the Activity2DOrthographic
                // layer.
                _dragAndDropService.RegisterInputChangedCallback(OnViewInputChange);
                _dragAndDropService.RegisterDragItemReturnedToOrigin(ItemReturned);
            }

            // Must finish before any Set call, since each of them reads Data.ImageProperties
            // filled by DeserializeImageProperty.
            TextAsset imageData = await _addressableLoader.LoadAssetAsync<TextAsset>(_imagePropertyKey, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel });
            Data.DeserializeImageProperty(imageData.text);
            // Highlights come last because SetHighlights looks up the items already stored in
            // _interactables and _dropzones; run any earlier, it would find no matches.
            await SetBackgrounds();

            if (!Data.TapMode) {
                await SetDropzones();
            }
            await SetDraggables();
            await SetHighlights();
        }

        /// <summary>
        /// Undoes the registrations OnInit made; the objects built during setup are not destroyed
        /// by this method.
        /// </summary>
        protected override async UniTask OnDeinit() {
            _cameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer("Drag2DOrthographic");
            _cameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer("Activity2DOrthographic");

            if (!Data.TapMode) {
                _dragAndDropService.UnregisterAllDragComponents();
            }

            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);

            await UniTask.WaitForEndOfFrame();
        }
        #endregion

        #region SETUP LAYOUT
        /// <summary>
        /// Each background gets a sorting order one below the one before it, so three backgrounds
        /// draw at 0, -1 and -2, and earlier entries cover later ones. Only backgrounds with an
        /// AudioAddressableKey become clickable. Each of those gets a BoxCollider, a
        /// WordAssociationInteractable set up from its data, and a click listener that plays that
        /// audio.
        /// </summary>
        private async UniTask SetBackgrounds() {
            int currentLayerOrder = 0;
            foreach(var data in Data.ImageProperties.Backgrounds) {
                var backgroundObject = await CreateGameObject(data, _backgroundParent, currentLayerOrder);
                // The order drops before the null check, so a background whose image fails still
                // uses up its slot and the ones after it keep their orders.
                currentLayerOrder -= 1;
                if(string.IsNullOrEmpty(data.AudioAddressableKey) || backgroundObject == null) {
                    continue;
                }
                backgroundObject.AddComponent<BoxCollider>();
                var security = backgroundObject.AddComponent<WordAssociationInteractable>();
                security.Setup(data);
                _manipulativeRegistrationService.RegisterGameObjectAsManipulative(backgroundObject).AddClickListener(OnBackgroundObjectClicked);
            }
        }

        /// <summary>
        /// Dropzones whose sprite fails to load are skipped, so _dropzones can hold fewer entries
        /// than Data.ImageProperties.Dropzones.
        /// </summary>
        private async UniTask SetDropzones() {
            foreach(var data in Data.ImageProperties.Dropzones) {
                var dropzoneObject = await CreateGameObject(data, _dropzoneParent, _dropzoneLayerOrder);
                if (dropzoneObject != null) {
                    var collider = dropzoneObject.AddComponent<BoxCollider>();
                    collider.size = new Vector3(collider.size.x, collider.size.y, _dropzoneColliderDepth);
                    var dropzone = dropzoneObject.AddComponent<WordAssociationDropzone>();
                    dropzone.Setup(data);
                    var dropzoneData = new DropZoneData { DragDropColliderType = DragDropColliderType.Collider_2D };
                    // Registers the dropzone with the service and keeps it in _dropzones, which
                    // validation, reset and all three wrong-answer feedbacks iterate.
                    _dragAndDropService.RegisterDropZone<WordAssociationDropzone>(dropzone.GameObject, dropzoneData, dropzone.transform);
                    _dropzones.Add(dropzone);
                }
            }
        }

        /// <summary>
        /// Distractors and correct answers are built the same way, except that only the correct
        /// ones get IsCorrect = true. In drag mode each becomes a drag item that plays its audio
        /// when a drag begins. In tap mode each gets a click listener through the manipulative
        /// service instead. Items whose image fails to load are left out of _interactables.
        /// </summary>
        private async UniTask SetDraggables() {
            
            foreach (var data in Data.ImageProperties.Distractors) {
                var draggableObject = await CreateGameObject(data, _draggableParent, _draggableLayerOrder);
                if (draggableObject != null) {
                    draggableObject.AddComponent<BoxCollider>();
                    var draggable = draggableObject.AddComponent<WordAssociationDraggable>();
                    draggable.Setup(data);
                    if(!Data.TapMode) {
                        draggable.RegisterOnDragBeginCallback(OnDraggableBeginDrag);
                        _dragAndDropService.RegisterDragItem<WordAssociationDraggable>(draggable.GameObject, null);
                    } else {
                        _manipulativeRegistrationService.RegisterGameObjectAsManipulative(draggable.GameObject).AddClickListener(OnObjectClicked);
                    }
                    _interactables.Add(draggable);
                }
            }

            foreach (var data in Data.ImageProperties.CorrectAnswers) {
                var draggableObject = await CreateGameObject(data, _draggableParent, _draggableLayerOrder);
                if (draggableObject != null) {
                    draggableObject.AddComponent<BoxCollider>();
                    var draggable = draggableObject.AddComponent<WordAssociationDraggable>();
                    draggable.Setup(data);
                    draggable.IsCorrect = true;
                    if (!Data.TapMode) {
                        draggable.RegisterOnDragBeginCallback(OnDraggableBeginDrag);
                        _dragAndDropService.RegisterDragItem<WordAssociationDraggable>(draggable.GameObject, null);
                    } else {
                        _manipulativeRegistrationService.RegisterGameObjectAsManipulative(draggable.GameObject).AddClickListener(OnObjectClicked);
                    }
                    _interactables.Add(draggable);
                }
            }
        }

        /// <summary>
        /// Each entry in the four highlight lists is matched by Name against every built draggable
        /// and dropzone. The match becomes the parent of a new sprite that is positioned by the
        /// item, handed to it and hidden. Entries with no match or a failed image are skipped.
        /// Highlights is read without a null check; SelectHighlights, CAHighlights and WAHighlights
        /// may be null.
        /// </summary>
        private async UniTask SetHighlights() {
            // Draggables come before dropzones in the combined list, so when both share a name,
            // Find returns the draggable.
            var combinedList = _interactables.Union(_dropzones).ToList();

            foreach (var data in Data.ImageProperties.Highlights) {
                var found = combinedList.Find(item => item.Name == data.Name);
                if (found != null) {
                    // The sprite is parented to the matched item, so it moves with it, including
                    // during drags and tweens.
                    var highlight = await CreateGameObject(data, found.GameObject.transform, _highlightLayerOrder);
                    if (highlight == null) {
                        continue;
                    }
                    // Replaces the local position that CreateGameObject took from data.X and
                    // data.Y with one the item computes for its own transform.
                    highlight.transform.localPosition = found.CalculateLocalPositionFromData(data, _highlightLayerOrder);
                    found.SetHighlight(highlight);
                    highlight.SetActive(false);
                }
            }
            if(Data.ImageProperties.SelectHighlights != null) {
                foreach (var data in Data.ImageProperties.SelectHighlights) {
                    var found = combinedList.Find(item => item.Name == data.Name);
                    if (found != null) {
                        var highlight = await CreateGameObject(data, found.GameObject.transform, _highlightLayerOrder);
                        if (highlight == null) {
                            continue;
                        }
                        highlight.transform.localPosition = found.CalculateLocalPositionFromData(data, _highlightLayerOrder);
                        found.SetSelectHighlight(highlight);
                        highlight.SetActive(false);
                    }
                }
            }

            if(Data.ImageProperties.CAHighlights != null) {
                foreach (var data in Data.ImageProperties.CAHighlights) {
                    var found = combinedList.Find(item => item.Name == data.Name);
                    if (found != null) {
                        var highlight = await CreateGameObject(data, found.GameObject.transform, _highlightLayerOrder);
                        if (highlight == null) {
                            continue;
                        }
                        highlight.transform.localPosition = found.CalculateLocalPositionFromData(data, _highlightLayerOrder);
                        found.SetCAHighlight(highlight);
                        highlight.SetActive(false);
                    }
                }
            }
            
            if(Data.ImageProperties.WAHighlights != null) {
                foreach (var data in Data.ImageProperties.WAHighlights) {
                    var found = combinedList.Find(item => item.Name == data.Name);
                    if (found != null) {
                        var highlight = await CreateGameObject(data, found.GameObject.transform, _highlightLayerOrder);
                        if (highlight == null) {
                            continue;
                        }
                        highlight.transform.localPosition = found.CalculateLocalPositionFromData(data, _highlightLayerOrder);
                        found.SetWAHighlight(highlight);
                        highlight.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the sprite, creates a GameObject named data.Name with a SpriteRenderer, and moves
        /// it onto the Activity2DOrthographic camera layer. It then sets the sorting order and
        /// places the object at (data.X, data.Y, 0) in the parent's local space. Any exception,
        /// including a failed load, is logged and returns null, and every caller checks for null
        /// before using the result.
        /// </summary>
        private async UniTask<GameObject> CreateGameObject(PhotoshopData data, Transform parent, int layerOrder) {
            try {
                var sprite = await _addressableLoader.LoadAssetAsync<Sprite>(data.ImageAddressableKey, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                var obj = new GameObject(data.Name, typeof(SpriteRenderer));
                // Parenting happens before the position is set, so X and Y are read in the
                // parent's local space rather than in world space.
                obj.transform.SetParent(parent);
                _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity2DOrthographic", obj);
                var renderer = obj.GetComponent<SpriteRenderer>();
                renderer.sprite = sprite;
                renderer.sortingOrder = layerOrder;
                obj.transform.localPosition = new Vector3(data.X, data.Y, 0);

                return obj;
            }
            catch (Exception) {
                Debug.LogError("Background failed to load: " + data.ImageAddressableKey);
            }
            return null;
        }
        #endregion


        #region VALIDATION
        /// <summary>
        /// Drag mode is valid only when every built dropzone reports IsFull; with no dropzones
        /// built, the loop is empty and the result is true. Tap mode is valid as soon as an item is
        /// selected.
        /// </summary>
        public override bool IsInputValid() {
            if (!Data.TapMode) {
                foreach (var dropzone in _dropzones) {
                    if (!((WordAssociationDropzone)dropzone).IsFull) {
                        return false;
                    }
                }
            }
            else {
                return _tappedItem != null;
            }

            return true;
        }

        /// <summary>
        /// Drag mode needs every dropzone to report IsCorrect: with two dropzones, one holding a
        /// distractor gives false. Tap mode needs a selected item whose IsCorrect flag was set in
        /// SetDraggables.
        /// </summary>
        public override bool IsCorrect() {
            if (!Data.TapMode) {
                foreach (var dropzone in _dropzones) {
                    if (!((WordAssociationDropzone)dropzone).IsCorrect) {
                        return false;
                    }
                }
            }
            else if (_tappedItem == null || !_tappedItem.IsCorrect) {
                return false;
            }
            return true;
        }
        #endregion

        

        #region FEEDBACK

        /// <summary>
        /// Empties every dropzone in drag mode, or clears the tapped item's highlight and the
        /// selection in tap mode. It then raises the game block event with false, which
        /// OnGameBlockEventTriggered takes as unblocking and uses to turn input back on.
        /// </summary>
        public override async UniTask OnReset() {
            if(!Data.TapMode) {
                foreach (var dropzone in _dropzones) {
                    ((WordAssociationDropzone)dropzone).RemoveDragItem(null);
                }
            }
            else {
                if(_tappedItem != null) {
                    _tappedItem.Highlight(HighlightState.None);
                    _tappedItem = null;
                }
            }
            _gameBlockEvent.RaiseEvent(false);
        }
        #endregion

        #region EVENT CALLBACK
        /// <summary>
        /// Copies the blocking flag into the drag-and-drop service (drag mode only) and into
        /// _interactable, which the click handlers read.
        /// </summary>
        protected void OnGameBlockEventTriggered(bool isBlocking) {

            if(!Data.TapMode) {
                _dragAndDropService.Interactable = !isBlocking;
            }            
            _interactable = !isBlocking;
        }
        /// <summary>
        /// Both arguments are ignored; any change reported by the service is passed on as one input
        /// change with no details.
        /// </summary>
        protected void OnViewInputChange(IDragItem arg1, IDropZone arg2) {
            InvokeOnInputChange(null);
        }

        /// <summary>
        /// The cast assumes every returned item is a WordAssociationDraggable, which holds while
        /// SetDraggables is the only place drag items are registered.
        /// </summary>
        protected void ItemReturned(IDragItem arg1) {
            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity2DOrthographic", ((WordAssociationDraggable)arg1).gameObject);
        }

        /// <summary>
        /// A missing key plays nothing, and any exception from the cast or the audio call is only
        /// logged, so the drag still goes on.
        /// </summary>
        private void OnDraggableBeginDrag(IDragItem item, PointerEventData evt) {
            try {
                if (!string.IsNullOrEmpty(((WordAssociationDraggable)item).AudioAddressableKey)) {
                    _audioService.PlayAudio(((WordAssociationDraggable)item).AudioAddressableKey, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                }
            }
            catch(Exception) {
                Debug.LogWarning("Failed to Play Draggable Audio " + item.Name);
            }
        }

        /// <summary>
        /// Tapping an item selects it, clears the previous selection and plays the new item's
        /// audio; tapping the selected item again clears it. With A selected, tapping B highlights
        /// B, clears A and stores B. Tapping B again sets Select on B, then clears it through
        /// _tappedItem, which is B, and stores null.
        /// </summary>
        private void OnObjectClicked(GameObject clickedObject) {
            if (!_interactable) {
                return;
            }
            var draggable = clickedObject.GetComponent<WordAssociationDraggable>();
            if(draggable != null) {
                // Must be computed before _tappedItem changes below, since it decides between
                // selecting and deselecting.
                bool newTap = _tappedItem != draggable;
                draggable.Highlight(HighlightState.Select);
                if (_tappedItem != null) {
                    _tappedItem.Highlight(HighlightState.None);
                }
                if(newTap) {
                    _tappedItem = draggable;
                    try {
                        if (!string.IsNullOrEmpty(_tappedItem.AudioAddressableKey)) {
                            _audioService.PlayAudio(_tappedItem.AudioAddressableKey, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                        }
                    }
                    catch (Exception) {
                        Debug.LogWarning("Failed to Play Draggable Audio " + _tappedItem.Name);
                    }
                }
                else {
                    _tappedItem = null;
                }
                
                // Raised for both selection and deselection, so listeners learn that the answer
                // may now be empty.
                InvokeOnInputChange(null);
            }
        }

        /// <summary>
        /// Any failure, including a missing WordAssociationInteractable, is caught and logged as a
        /// warning, so a click cannot break the activity.
        /// </summary>
        private void OnBackgroundObjectClicked(GameObject clickedObject) {
            if (!_interactable) {
                return;
            }
            try {
                var security = clickedObject.GetComponent<WordAssociationInteractable>();
                _audioService.PlayAudio(security.AudioAddressableKey, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel });
            }
            catch (Exception) {
                Debug.LogWarning("Failed to Play Draggable Audio " + (clickedObject != null ? clickedObject.name : string.Empty));
            }
        }
        
        /// <summary>
        /// Blocks input before feedback starts and does not unblock it afterwards; OnReset raises
        /// the event with false. An unknown event name still blocks input but plays nothing.
        /// </summary>
        public override async UniTask TriggerEvent(string eventName) {
            _gameBlockEvent.RaiseEvent(true);
            switch (eventName) {
                case "CorrectAnswerFeedback":
                    await CorrectAnswerFeedback();
                    break;
                case "WrongAnswerFeedbackOne":
                    await WrongAnswerFeedbackOne();
                    break;
                case "WrongAnswerFeedbackTwo":
                    await WrongAnswerFeedbackTwo();
                    break;
                case "WrongAnswerFeedbackThree":
                    await WrongAnswerFeedbackThree();
                    break;
            }
        }

        private void Highlight(bool on, Color color) {
            if (!Data.TapMode) {
                foreach (var dropzone in _dropzones) {
                    ((WordAssociationDropzone)dropzone).HighlightAttached(on, color);
                }
            }
            else if(_tappedItem != null) {
                _tappedItem.Highlight(on, color);
            }
        }

        /// <summary>
        /// Applies one state to the player's answer: each dropzone's attached item in drag mode, or
        /// the tapped item in tap mode; in tap mode with nothing selected it does nothing.
        /// </summary>
        private void Highlight(HighlightState state) {
            if (!Data.TapMode) {
                foreach (var dropzone in _dropzones) {
                    ((WordAssociationDropzone)dropzone).HighlightAttached(state);
                }
            }
            else if (_tappedItem != null) {
                _tappedItem.Highlight(state);
            }
        }
        #endregion

        #region FEEDBACK EVENTS
        /// <summary>
        /// Leaves the CorrectAnswer highlight on. Besides the two clips, the sequence waits 500 ms
        /// and then 1000 ms, about 1.5 s in total.
        /// </summary>
        private async UniTask CorrectAnswerFeedback() {
            Highlight(HighlightState.CorrectAnswer);
            await _audioService.PlayAudioUntilDone("SFXCorrectSubmit");
            await UniTask.Delay(_halfSecondDelay);
            await _audioService.PlayAudioUntilDone("WordAssociation_CAF_Global");
            await UniTask.Delay(_oneSecondDelay);
        }

        /// <summary>
        /// Same timing as the correct feedback, but with the incorrect sound and clip, and the
        /// highlight is cleared at the end.
        /// </summary>
        private async UniTask WrongAnswerFeedbackOne() {
            Highlight(HighlightState.WrongAnswer);
            await _audioService.PlayAudioUntilDone("SFXIncorrectSubmit");
            await UniTask.Delay(_halfSecondDelay);
            await _audioService.PlayAudioUntilDone("WordAssociation_WAF1_Global");
            await UniTask.Delay(_oneSecondDelay);
            Highlight(HighlightState.None);
        }

        /// <summary>
        /// Like WrongAnswerFeedbackOne, but after the global clip it plays the feedback audio of
        /// each attached item (drag mode) or of the tapped item (tap mode). Each clip is awaited,
        /// so they play one after another.
        /// </summary>
        private async UniTask WrongAnswerFeedbackTwo() {
            Highlight(HighlightState.WrongAnswer);
            await _audioService.PlayAudioUntilDone("SFXIncorrectSubmit");
            await UniTask.Delay(_halfSecondDelay);
            await _audioService.PlayAudioUntilDone("WordAssociation_WAF2_Global");
            if(!Data.TapMode) {
                foreach(WordAssociationDropzone dropzone in _dropzones) {
                    // The try sits inside the loop, so a clip that fails for one dropzone is
                    // logged and the remaining dropzones still play theirs.
                    try {
                        if (dropzone.Attached != null && !string.IsNullOrEmpty(dropzone.Attached.FeedbackAudioAddressableKey)) {
                            await _audioService.PlayAudioUntilDone(dropzone.Attached?.FeedbackAudioAddressableKey, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                        }
                    }
                    catch (Exception) {
                        Debug.LogWarning("Failed to play Feedback audio from " + dropzone.Name);
                    }
                }
            }
            else {
                try {
                    if (_tappedItem != null && !string.IsNullOrEmpty(_tappedItem.FeedbackAudioAddressableKey)) {
                        await _audioService.PlayAudioUntilDone(_tappedItem.FeedbackAudioAddressableKey, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                    }
                }
                catch (Exception) {
                    Debug.LogWarning("Failed to play Feedback audio from " + _tappedItem.Name);
                }
            }
            await UniTask.Delay(_oneSecondDelay);
            Highlight(HighlightState.None);
        }

        /// <summary>
        /// Shows the correct answer after the third miss. After the wrong highlight and sound, drag
        /// mode empties every dropzone, tweens each correct draggable onto the first dropzone over
        /// 0.25 s and waits for a tween to finish. Tap mode only finds the first correct item. The
        /// found item is then highlighted, and the global clip and its feedback audio play with
        /// one-second pauses.
        /// </summary>
        private async UniTask WrongAnswerFeedbackThree() {
            WordAssociationDraggable correctAnswer = null;
            Highlight(HighlightState.WrongAnswer);
            await _audioService.PlayAudioUntilDone("SFXIncorrectSubmit");
            var delay = UniTask.Delay(_oneSecondDelay);
            await delay;
            Highlight(HighlightState.None);
            if (!Data.TapMode) {
                foreach (var dropzone in _dropzones) {
                    ((WordAssociationDropzone)dropzone).RemoveDragItem(null);
                }
                // Set by a tween's completion callback. If several items are correct,
                // correctAnswer ends as the last of them and the wait ends when the first tween
                // completes.
                bool waitForTween = false;
                foreach (WordAssociationDraggable item in _interactables) {
                    if (item.IsCorrect) {
                        correctAnswer = item;
                        // _dropzones[0] is the first dropzone whose image loaded, in the order of
                        // Data.ImageProperties.Dropzones.
                        item.TweenTo(0.25f, _dropzones[0].GameObject.transform, () => { waitForTween = true; });
                    }
                }
                // Also ends at once when no item is correct, because no tween starts and
                // correctAnswer stays null.
                delay = UniTask.WaitUntil(() => waitForTween || correctAnswer == null);
                await delay;
            }
            else {
                // Only the first correct item is kept, unlike drag mode, where the last one is
                // kept.
                foreach(WordAssociationDraggable item in _interactables) {
                    if(item.IsCorrect) {
                        correctAnswer = item;
                        break;
                    }
                }
            }
            // No item is highlighted if no correct item was built, for example when its image failed to load.
            correctAnswer?.Highlight(HighlightState.CorrectAnswer);
            await _audioService.PlayAudioUntilDone("WordAssociation_WAF3_Global");
            delay = UniTask.Delay(_oneSecondDelay);
            await delay;
            // Failures of the answer's own feedback clip are only logged, so the closing
            // one-second pause still runs.
            try {
                if (correctAnswer != null && !string.IsNullOrEmpty(correctAnswer.FeedbackAudioAddressableKey)) {
                    await _audioService.PlayAudioUntilDone(correctAnswer.FeedbackAudioAddressableKey, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                }
            }
            catch (Exception) {
                Debug.LogWarning("Failed to Load Feedback Audio From CA");
            }
            delay = UniTask.Delay(_oneSecondDelay);
            await delay;
        }
        #endregion
    }
}
