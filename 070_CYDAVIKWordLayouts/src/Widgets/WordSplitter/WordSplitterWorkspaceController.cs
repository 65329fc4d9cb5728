/*
 * Runs a word-splitting activity: the word is broken into letter teams shown as tiles, some teams
 * get a consonant or vowel token, and a drop zone sits in each gap between neighbouring teams,
 * into which the learner drags a single divider. OnInit must run first: it loads the letter-team
 * table, sets up raycasting, drag-and-drop and the block handler, then builds the drop zones
 * before the drag item. Hovering a gap while dragging widens it so the tiles part, and once a gap
 * holds the divider the read-along button appears and must be pressed before the answer counts as
 * valid. Correctness checks whether the gap marked by the word's Special team is filled, and the
 * host runs audio-and-animation feedback through TriggerEvent while a shared block event holds
 * input off.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.EventsFramework;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Primitives;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using CYDAVIK.WordLayouts.TileComponents.DropZones;
using CYDAVIK.WordLayouts.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.WordSplitter
{
    public class WordSplitterWorkspaceController : WorkspaceController<WordSplitterWorkspaceData>
    {
        /// <summary>
        /// Thrown by LoadAndPlayAudio when a non-waiting playback yields no sound instance; the
        /// addressable key is formatted into a message that carries a rich-text color tag.
        /// </summary>
        public class WordLayoutsFailedToLoadAddressableAudioException : Exception
        {
            private const string _message = "Failed to load addressable audio clip - <color=lime>{0}</color>.";
            
            public WordLayoutsFailedToLoadAddressableAudioException(string addressableKey) : base(string.Format(_message, addressableKey)) { }
        }

        /// <summary>
        /// Dragging is set between drag begin and drag end, and only in that state does entering a
        /// gap resize it.
        /// </summary>
        private enum SyllableSplitterState
        {
            Default,
            Dragging
        }

        [SerializeField] private WordSplitterWorkspaceView _containerView;
        [SerializeField] private HorizontalLayoutGroup _horizontalLayoutGroup;
        [SerializeField] private RectTransform _tileGroupRectTransform;
        [SerializeField] private GameObject _readAlongButtonGameObject;        
        /// <summary>
        /// Tile anchors in left-to-right order; anchor i shows team i of _splitWord, and anchors
        /// beyond the team count have their parent hidden.
        /// </summary>
        [SerializeField] private List<WordTileAnchor> _availableTiles;
        [SerializeField] private Transform _bounds;

        private IBaseTemplateObjectsProvider _baseTemplateObjectsProvider;
        private IDragAndDropService _dragAndDropService;
        private ManipulativeRegistrationService _manipulativeRegistrationService;
        private GameBlockEvent _gameBlockEvent;
        /// <summary>
        /// Split drop zones in registration order, so list index equals the index into
        /// _containerView.SplitDropZones; IsCorrect and GetDividerPosition both rely on this.
        /// </summary>
        private List<IDropZone> _dropZones;
        private ITemplatesAudioService _audioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilities;
        /// <summary>
        /// Letter teams of the current word with Special teams already removed; its count drives
        /// how many tiles, token zones and gaps are used.
        /// </summary>
        private List<LetterTeam> _splitWord;
        /// <summary>
        /// Tracks only sounds started without waiting, so the next such sound can stop it; cleared
        /// when it completes or is stopped.
        /// </summary>
        private SoundPlayInstance _currentSound;
        private AddressableLoader _contentLoaderService;
        
        /// <summary>
        /// Ref carriers of the consonant/vowel token zones, kept so SetCVHighlight can toggle their
        /// images.
        /// </summary>
        private List<RefCarrier> _dropzoneRefCarriers;
        private List<RefCarrier> _splitDropzoneRefCarriers;
        private List<GameObject> _activeDropZoneBaseObjects;

        private Color _originalDropZoneColor;
        private Color _originalDragItemColor;

        private const string ANSWER_BANK_FIELD = "AnswerBank";
        private const string ANSWER_1_FIELD = "C";
        private const string ANSWER_2_FIELD = "V";
        private const string SplitterCAFVOName = "SyllableSplitter_CAF_Global";
        private const string NotQuiteGlobalVOName = "GlobalVo_NotQuite";
        private const string TryAgainGlobalVOName = "stu_tryAgain";
        private const string SplitterWAF1GlobalVOName = "SyllableSplitter_WAF1_Global";
        private const string SplitterWAF2GlobalVOName = "SyllableSplitter_WAF2_Global";
        private const string SplitterWAF3GlobalVOName = "SyllableSplitter_WAF3_Global";
        private const string SplitterWAF3Global2VOName = "SyllableSplitter_WAF3_Global2";

        private List<IManipulativeObject> _manipulativeObjects = new List<IManipulativeObject>();
        
        private const string LetterTeamsAddressableKey = "ConsonantVowelTeams";
        private LetterTeamsData _letterTeamsData;
        private const string ConsonantVOName = "consonant";
        private const string VowelVOName = "vowel";
        private const float OriginalWidth = 10f;
        private const float SplitWidth  = 100f;
        private const string LayerName = "Activity2DOrthographic";
        
        private ITileFactory _tileFactory;
        
        /// <summary>
        /// Index of the gap that splits the word correctly, taken from the position of the Special
        /// team.
        /// </summary>
        private int _correctAnswerIndex;
        private bool _playedReadAlong;
        private ClickView _readAlongButton;
        private SyllableSplitterState _inputState;
        private IDragItem _currentDragItem;
        /// <summary>
        /// Parent transform of the gap currently widened to SplitWidth, or null when every gap is
        /// at OriginalWidth.
        /// </summary>
        private Transform prevDropzone;

        [Inject]
        public void InjectDependencies(
            GameBlockEvent gameBlockEvent,
            IDragAndDropService dragAndDropService,
            IBaseTemplateObjectsProvider baseTemplateObjectsProvider,
            AddressableLoader contentLoaderService,
            ITemplatesAudioService audioService,
            ITileFactory tileFactory,
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            ManipulativeRegistrationService manipulativeRegistrationService)
        {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _manipulativeRegistrationService = manipulativeRegistrationService;
            _baseTemplateObjectsProvider = baseTemplateObjectsProvider;
            _contentLoaderService = contentLoaderService;
            _audioService = audioService;
            _tileFactory = tileFactory;
            _cameraUtilities = cameraUtilitiesProvider;
        }

        private void PlayPickupDropSound()
    {
    }
        
        protected override async UniTask OnInit()
        {
            // Lists are created here rather than at declaration, so nothing may use them before
            // OnInit runs.
            _dropZones = new List<IDropZone>();
            _dropzoneRefCarriers = new List<RefCarrier>();
            _splitDropzoneRefCarriers = new List<RefCarrier>();
            _activeDropZoneBaseObjects = new List<GameObject>();

            // The letter-team table must be loaded before SetupDropZones, which passes its vowel
            // and consonant teams to the splitter.
            var letterTeamsDataAsset = await _contentLoaderService.LoadAssetAsync<TextAsset>(LetterTeamsAddressableKey);
            _letterTeamsData = JsonConvert.DeserializeObject<LetterTeamsData>(letterTeamsDataAsset.text);
            
            _cameraUtilities.AddPhysicsRaycasterToCameraByLayer(LayerName, PhysicsRaycasterType.Raycaster2D);

            var rootRaycastingTransform = _cameraUtilities.GetRootParentTransformForCameraLayer("Drag2DOrthographic");
            
            // The handler is registered before the event is raised below, so the raise immediately
            // cancels drags and makes drag-and-drop non-interactive during setup; input stays
            // blocked until a later RaiseEvent(false), such as in OnReset.
            _gameBlockEvent.Register(OnGameBlockEventTriggered);

            // Drags use raycasts under the root transform of the "Drag2DOrthographic" camera
            // layer, with the Y axis constrained.
            var raycastSchemaConfiguration = new RaycastSchemaConfiguration()
            {
                ConstrainedAxes = UnityEngine.Animations.Axis.Y
            };

            _dragAndDropService.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(
                rootRaycastingTransform,
                raycastSchemaConfiguration
            );

            // Every drag-and-drop input change re-runs validation and refreshes the read-along
            // button's visibility.
            _dragAndDropService.RegisterInputChangedCallback(OnViewInputChange);

            _gameBlockEvent.RaiseEvent(true);

            // Drop zones come before drag items, and the read-along button is wired last because
            // only then can its visibility reflect the zones.
            await SetupWorkspace();
            _containerView.Init();
            await SetupDropZones();
            await SetupDragItems();

            SetupReadAlongButton();
        }

        private void SetupReadAlongButton()
        {
            // Reuses an existing ClickView when present; otherwise one is added and given a fresh
            // trigger event so AddListener has something to attach to. The object is then hidden
            // until a gap is filled.
            _readAlongButton = _readAlongButtonGameObject.GetComponent<ClickView>();
            _readAlongButtonGameObject.SetActive(true);
            if (_readAlongButton == null)
            {
                _readAlongButton = _readAlongButtonGameObject.AddComponent<ClickView>();
                _readAlongButton.onPointerUpEvent = new EventTrigger.TriggerEvent();
            }
            // The UniTask returned by OnReadAlongButtonPressed is discarded by the lambda, so the
            // handler runs on its own after the pointer-up.
            _readAlongButton.onPointerUpEvent.AddListener((eventData) => OnReadAlongButtonPressed());
            _readAlongButtonGameObject.SetActive(false);
        }

        private async UniTask SetupWorkspace()
        {
        }

        private async UniTask SetupDragItems()
        {
            // Only one answer container is made available, so there is a single divider to drag.
            _containerView.SetAnswerContainersAvailable(1);

            foreach (var answerContainer in _containerView.UsedAnswerContainers)
            {
                // Inactive containers are skipped, so only the containers the view left active
                // become drag items.
                if (answerContainer.gameObject.activeSelf)
                {
                    DragItemData dragItemData = new DragItemData()
                    {
                        DragDropColliderType = DragDropColliderType.Collider_2D
                    };
                    
                    var instancedDragItem = _dragAndDropService.RegisterDragItem<DefaultDragItem>(
                        answerContainer.transform
                            .gameObject, "", dragItemData);

                    instancedDragItem.RegisterOnDragBeginCallback(OnDragItemDragBegin);
                    instancedDragItem.RegisterOnDragEndCallback(OnDragItemDragEnd);
                }
            }

            // Registered once for the service as a whole, not per item, so any item returning to
            // its origin resets the state.
            _dragAndDropService.RegisterDragItemReturnedToOrigin(OnReturnedToOrigin);
        }

        /// <summary>
        /// When the divider returns to its origin, such as after a drop outside every gap or
        /// through ResetDivider, the dragging state is cleared and any widened gap shrinks back to
        /// OriginalWidth with an immediate layout rebuild.
        /// </summary>
        private void OnReturnedToOrigin(IDragItem dragItem)
        {
            _inputState = SyllableSplitterState.Default;
            if(prevDropzone != null)
            {
                var dropzoneRect = prevDropzone.GetComponent<RectTransform>();
                dropzoneRect.sizeDelta = new Vector2(OriginalWidth, dropzoneRect.sizeDelta.y);
                prevDropzone = null;
                RebuildHorizontalLayout();
            }
        }
        
        /// <summary>
        /// Assigns the layer to the object and to all its descendants, inactive ones included,
        /// because GetComponentsInChildren is called with includeInactive set to true.
        /// </summary>
        public static void SetLayerRecursively( GameObject go, int layerNumber ) {
            foreach( Transform trans in go.GetComponentsInChildren<Transform>( true ) ) {
                trans.gameObject.layer = layerNumber;
            }
         }
        
        private async UniTask SetupDropZones()
        {
            // A comma in the word selects the explicit override split, with all whitespace removed
            // first; otherwise the word is split using the loaded vowel and consonant team tables.
            _splitWord = Data.Word.Contains(",") ? LetterTeamSplitter.SplitWordOverride(Regex.Replace(Data.Word, @"\s+", "")) :
                    LetterTeamSplitter.SplitWord(Data.Word, _letterTeamsData.VowelTeams, _letterTeamsData.ConsonantTeams);

            // The divider belongs just before the Special team; for example, teams [r, a, b,
            // Special, b, i, t] put Special at 3, so the correct gap is 2, between the third and
            // fourth remaining teams once Special is dropped.
            _correctAnswerIndex = _splitWord.FindIndex(team => team.Type == SyllableType.Special) - 1; //special will never be dropped.
            _splitWord = _splitWord.Where(team => team.Type != SyllableType.Special).ToList();
            
            // Each team gets a tile built from its letters and moved to the activity camera layer;
            // unused anchors hide their parent so the layout group ignores them.
            for(var i = 0; i < _availableTiles.Count; i++)
            {
                if(i < _splitWord.Count)
                {
                    var textData = new TileTextData(_splitWord[i].Letters, "");
                    await _availableTiles[i].CreateTile(textData, TileMaterialColor.ETaxi);
                    _cameraUtilities.ConvertGameObjectToCameraLayer(LayerName, _availableTiles[i].InstancedTile.GameObject);
                    _availableTiles[i].gameObject.SetActive(true);
                }
                else
                {
                    _availableTiles[i].transform.parent.gameObject.SetActive(false);
                }
            }

            LayoutRebuilder.MarkLayoutForRebuild(_tileGroupRectTransform);

            // Token zones are indexed by team index i, so CVDropZones must have at least as many
            // entries as there are teams.
            for(var i = 0; i < _splitWord.Count; i++)
            {
                if (_splitWord[i].ShouldHaveDropZone)
                {
                    var dropZoneGameObject = _containerView.CVDropZones[i];
                    dropZoneGameObject.gameObject.SetActive(true);

                    // A consonant team takes a token from GetCToken and any other type from
                    // GetVToken; the token is centred in its zone and registered as a clickable
                    // manipulative.
                    var token = _splitWord[i].Type == SyllableType.Consonant ? _containerView.GetCToken() : _containerView.GetVToken();
                    token.transform.SetParent(dropZoneGameObject.transform);
                    token.transform.localPosition = Vector3.zero;
                    var manipulative =_manipulativeRegistrationService.RegisterGameObjectAsManipulative(token.gameObject);
                    manipulative.AddClickListener(OnManipulativeObjectClick);
                    _manipulativeObjects.Add(manipulative);
                    _dropzoneRefCarriers.Add(dropZoneGameObject);
                }
            }

            // One split zone per gap between neighbouring teams: a word of 6 teams uses
            // SplitDropZones 0 to 4.
            for (var splitIndex = 0; splitIndex < _splitWord.Count - 1; splitIndex++)
            {
                var splitDropzoneGameObject = _containerView.SplitDropZones[splitIndex];

                splitDropzoneGameObject.gameObject.SetActive(true);

                // The registered zone is cast to ExtendedDropzone; only on a successful cast are
                // the add, remove and pointer-enter handlers attached, but the result is added to
                // _dropZones either way.
                ExtendedDropzone extendedDropzone = _dragAndDropService.RegisterDropZone<ExtendedDropzone>(
                    splitDropzoneGameObject.gameObject,
                    new DropZoneData()) as ExtendedDropzone;

                if (extendedDropzone != null)
                {
                    extendedDropzone.DragItemAddedEvent += OnDragItemAdded;
                    extendedDropzone.DragItemRemovedEvent += OnDragItemRemoved;
                    extendedDropzone.RegisterOnPointerEnterCallback(OnDropZoneEnter);
                }

                _dropZones.Add(extendedDropzone);
                _activeDropZoneBaseObjects.Add(splitDropzoneGameObject.gameObject);
                _splitDropzoneRefCarriers.Add(splitDropzoneGameObject.gameObject.GetComponent<RefCarrier>());
            }
        }

        /// <summary>
        /// Plays the consonant voice-over for Consonant tokens and the vowel voice-over for any
        /// other token type.
        /// </summary>
        private void OnManipulativeObjectClick(GameObject clickedObject)
        {
            var refCarrier = clickedObject.GetComponent<RefCarrier>();
            Debug.Log($"OnManipulativeObjectClick, {clickedObject.name}, token type {refCarrier.ToeknType}");
            switch(refCarrier.ToeknType)
            {
                case CVTockenType.Consonant:
                    _audioService.PlayAudio(ConsonantVOName, null, MixerGroupNames.VO);
                    break;
                
                default:
                    _audioService.PlayAudio(VowelVOName, null, MixerGroupNames.VO);
                    break;
            }
        }

        /// <summary>
        /// Disables the gap's 2D collider while it holds the divider and OnDragItemRemoved turns it
        /// back on, so a filled gap no longer takes hits. Zones that are not ExtendedDropzone or
        /// lack a BoxCollider2D are left alone.
        /// </summary>
        private void OnDragItemAdded(IDropZone dropZone, IDragItem dragItem)
        {
            var extendedDropzone = dropZone as ExtendedDropzone;

            if (extendedDropzone == null)
                return;

            var dropZoneBoxCollider = extendedDropzone.GetComponent<BoxCollider2D>();

            if (dropZoneBoxCollider == null)
                return;

            dropZoneBoxCollider.enabled = false;
        }

        private void OnDragItemRemoved(IDropZone dropZone, IDragItem dragItem)
        {
            var extendedDropzone = dropZone as ExtendedDropzone;

            if (extendedDropzone == null)
                return;

            var dropZoneBoxCollider = extendedDropzone.GetComponent<BoxCollider2D>();
            
            if (dropZoneBoxCollider == null)
                return;

            dropZoneBoxCollider.enabled = true;
        }

        /// <summary>
        /// While dragging, the previously widened gap shrinks to OriginalWidth (10) and the hovered
        /// one grows to SplitWidth (100), with a rebuild after each change so the tiles move at
        /// once. The widened transform is the parent of the zone's drop transform.
        /// </summary>
        private void OnDropZoneEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
            if(_inputState != SyllableSplitterState.Dragging)
                return;
            
            if(prevDropzone != null)
            {
                var dropzoneRect = prevDropzone.GetComponent<RectTransform>();
                dropzoneRect.sizeDelta = new Vector2(OriginalWidth, dropzoneRect.sizeDelta.y);
                prevDropzone = null;
                RebuildHorizontalLayout();
            }
            
            if(_currentDragItem != null && dropZone != null)
            {           
                var newDropZoneTransform = dropZone.GetDropTransform(_currentDragItem).parent;
                var dropzoneRect = newDropZoneTransform.GetComponent<RectTransform>();
                dropzoneRect.sizeDelta = new Vector2(SplitWidth, dropzoneRect.sizeDelta.y);
                prevDropzone = newDropZoneTransform;
                RebuildHorizontalLayout();
            }
        }

        private void RebuildHorizontalLayout()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_tileGroupRectTransform);
        }

        /// <summary>
        /// Drag end does not reset prevDropzone, so a dropped divider keeps its gap open; the
        /// button shows as soon as any gap is full.
        /// </summary>
        private void OnViewInputChange(IDragItem dragItem, IDropZone dropZone)
        {
            InvokeOnInputChange();
            PlayPickupDropSound();
            _readAlongButtonGameObject.SetActive(ShouldShowReadAlong());
        }

        /// <summary>
        /// Input is blocked for the whole sequence: a waited prompt, then the tiles on each side of
        /// the divider are animated in turn. With the divider in gap 2, dividerPos is 3, so
        /// HighlightTile(0, 4) covers tiles 0 to 2 and, for 6 teams, HighlightTile(3, 7) covers
        /// tiles 3 to 5.
        /// </summary>
        private async UniTask OnReadAlongButtonPressed()
        {
            _gameBlockEvent.RaiseEvent(true);
            await LoadAndPlayAudio("SyllableSplitter_PlayButton", MixerGroupNames.VO, true);
            _containerView.ButtonPlayingIamge.SetActive(true);

            var dividerPos = GetDividerPosition() + 1;
            await HighlightTile(0, dividerPos + 1); 
            await HighlightTile(dividerPos, _splitWord.Count + 1);

            // Only after this flag is set can IsInputValid pass, and InvokeOnInputChange makes the
            // host check again.
            _playedReadAlong = true;
            InvokeOnInputChange();
            _containerView.ButtonPlayingIamge.SetActive(false);
            _gameBlockEvent.RaiseEvent(false);
        }

        /// <summary>
        /// True once any split zone reports full, meaning the divider has been placed.
        /// </summary>
        public bool ShouldShowReadAlong()
        {
            foreach (var dropzone in _dropZones)
            {
                if (dropzone.IsFull)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool IsInputValid()
        {
            return _playedReadAlong && ShouldShowReadAlong();
        }

        /// <summary>
        /// Only the gap at _correctAnswerIndex is checked; with one divider, a full zone anywhere
        /// else leaves this false.
        /// </summary>
        public override bool IsCorrect()
        {
            return _dropZones[_correctAnswerIndex].IsFull;
        }

        public override UniTask OnHighlightCorrectAnswer() => UniTask.CompletedTask;

        private void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _audioService.PlayAudio("SFXManipulativePickup", null, MixerGroupNames.SFX);
            _currentDragItem = dragItem;
            _inputState = SyllableSplitterState.Dragging;
        }

        private void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _audioService.PlayAudio("SFXDrop", null, MixerGroupNames.SFX);
            _currentDragItem = null;
            _inputState = SyllableSplitterState.Default;
        }

        /// <summary>
        /// Blocks input only; it stays blocked until OnReset raises the event with false.
        /// </summary>
        public override async UniTask OnHighlightWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
        }

        public override UniTask OnReset()
        {
            _gameBlockEvent.RaiseEvent(false);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Clears click listeners, physics raycasters on the activity layer, all drag components
        /// and the block handler.
        /// </summary>
        protected override UniTask OnDeinit()
        {
            foreach (var manipulative in _manipulativeObjects)
            {
                manipulative.RemoveClickListener(OnManipulativeObjectClick);
            }
            
            _cameraUtilities.RemoveAllPhysicsRaycastersFromCameraByLayer(LayerName);
            _dragAndDropService.UnregisterAllDragComponents();
            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
            _cameraUtilities.RemoveAllPhysicsRaycastersFromCameraByLayer(LayerName);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Animates tiles from start through end - 2, waits one second, then plays a second
        /// animation on the same tiles; callers pass end as one past the last tile index plus one,
        /// as the read-along example shows.
        /// </summary>
        private async UniTask HighlightTile(int start, int end)
        {
            for(var i = start; i < end - 1; i++)
            {
                _availableTiles[i].InstancedTile.PlayAnimation(TilesAnimationType.Undercall_Code_DoNotUse_Hook_Outwards);
            }
            await UniTask.Delay(1000);
            for (var i = start; i < end - 1; i++)
            {
                _availableTiles[i].InstancedTile.PlayAnimation(TilesAnimationType.Count_by_One_Meet_T);
            }
        }

        /// <summary>
        /// Blocking cancels drags in progress before turning drag-and-drop off, and the read-along
        /// button is blocked or freed with it; the null check covers events raised before
        /// SetupReadAlongButton has run.
        /// </summary>
        private void OnGameBlockEventTriggered(bool isBlocking)
        {
            if (isBlocking)
            {
                _dragAndDropService.CancelActiveDrags();
            }

            _dragAndDropService.Interactable = !isBlocking;

            if (_readAlongButton != null)
            {
                _readAlongButton.BlockInput(isBlocking);
            }
        }

        /// <summary>
        /// Waiting playback goes through PlayAudioUntilDone and leaves _currentSound alone.
        /// Non-waiting playback stops the tracked sound, starts the new one and clears the tracking
        /// on complete or stop, and a null instance throws with the key.
        /// </summary>
        private async UniTask LoadAndPlayAudio(string addressableKey, MixerGroupNames audioChannel, bool waitForAudioToFinish)
        {
            if (waitForAudioToFinish)
            {
                await _audioService.PlayAudioUntilDone(addressableKey, new List<string>(), audioChannel);                             
            }
            else
            {
                if (_currentSound != null)
                    _currentSound.Stop();

                var newSound = await _audioService.PlayAudio(addressableKey, new List<string>(), audioChannel);
                _currentSound = newSound;

                if (_currentSound != null)
                {
                    _currentSound.AddSoundCompleteListener(OnSoundComplete);
                    _currentSound.AddSoundStoppedListener(OnSoundComplete);
                }
                else
                {
                    throw new WordLayoutsFailedToLoadAddressableAudioException(addressableKey);
                }
            }
        }

        private void OnSoundComplete(SoundPlayInstance soundPlayInstance)
        {
            _currentSound = null;
        }

        /// <summary>
        /// Host feedback is dispatched by event name; names not listed here do nothing.
        /// </summary>
        public override async UniTask TriggerEvent(string eventName)
        {
            switch (eventName)
            {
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

        /// <summary>
        /// Plays the submit effect without waiting, then the waited voice-over. Each syllable's
        /// tile highlight is started without being awaited, so it runs while that syllable's audio
        /// plays; the divider position is read from the filled gap.
        /// </summary>
        private async UniTask CorrectAnswerFeedback()
        {
            var audioAddressableKey = SplitterCAFVOName;
            CAFBTiles();
            await LoadAndPlayAudio("SFXCorrectSubmit", MixerGroupNames.VO, false);
            await LoadAndPlayAudio(audioAddressableKey, MixerGroupNames.VO, true);
            await UniTask.Delay(500);
            var dividerPos = GetDividerPosition() + 1;
            HighlightTile(0, dividerPos + 1); 
            await LoadAndPlayAudio(Data.SyllableAudios[0].Audio, MixerGroupNames.VO, true);
            await UniTask.Delay(650);
            HighlightTile(dividerPos, _splitWord.Count + 1);
            await LoadAndPlayAudio(Data.SyllableAudios[1].Audio, MixerGroupNames.VO, true);
            await UniTask.Delay(500);
            await LoadAndPlayAudio(Data.WordAudio, MixerGroupNames.VO, true);
            CAFBTiles();
            await UniTask.Delay(1000);
        }

        /// <summary>
        /// Plays Idle on each tile whose anchor is active in the hierarchy, skipping anchors hidden
        /// in SetupDropZones.
        /// </summary>
        private void CAFBTiles()
        {
            foreach (var tile in _availableTiles)
            {
                if (tile.gameObject.activeInHierarchy)
                {
                    tile.InstancedTile.PlayAnimation(TilesAnimationType.Idle);
                }
            }
        }
        
        private void WAFBTiles()
        {
            foreach (var tile in _availableTiles)
            {
                if (tile.gameObject.activeInHierarchy)
                {
                    tile.InstancedTile.PlayAnimation(TilesAnimationType.Groovy_Idle_Needs_disabling_in_depth);
                }
            }
        }

        private async UniTask WrongAnswerFeedbackOne()
        {
            var audioAddressableKey = SplitterWAF1GlobalVOName;
            WAFBTiles();
            await LoadAndPlayAudio("SFXIncorrectSubmit", MixerGroupNames.VO, false);
            await LoadAndPlayAudio(audioAddressableKey, MixerGroupNames.VO, true);
        }

        /// <summary>
        /// ResetDivider sends the divider back, which fires OnReturnedToOrigin and closes the gap.
        /// The token-zone images are shown only while the second voice-over plays.
        /// </summary>
        private async UniTask WrongAnswerFeedbackTwo()
        {
            var audioAddressableKey = SplitterWAF2GlobalVOName;
            WAFBTiles();
            await LoadAndPlayAudio("SFXIncorrectSubmit", MixerGroupNames.VO, false);

            ResetDivider();

            await LoadAndPlayAudio(NotQuiteGlobalVOName, MixerGroupNames.VO, true);

            SetCVHighlight(true);

            await LoadAndPlayAudio(audioAddressableKey, MixerGroupNames.VO, true);

            SetCVHighlight(false);

            await LoadAndPlayAudio(TryAgainGlobalVOName, MixerGroupNames.VO, true);
        }

        /// <summary>
        /// After the divider is reset, CorrectAnswerAnimation moves it into the correct gap by
        /// reparenting, so the syllable positions come from _correctAnswerIndex rather than from
        /// GetDividerPosition.
        /// </summary>
        private async UniTask WrongAnswerFeedbackThree()
        {
            var audioAddressableKey = SplitterWAF3GlobalVOName;
            WAFBTiles();
            await LoadAndPlayAudio("SFXIncorrectSubmit", MixerGroupNames.VO, false);
            await LoadAndPlayAudio(audioAddressableKey, MixerGroupNames.VO, true);
            ResetDivider();
            await LoadAndPlayAudio(Data.WAFB3, MixerGroupNames.VO, true);
            await LoadAndPlayAudio(SplitterWAF3Global2VOName, MixerGroupNames.VO, true);
            await CorrectAnswerAnimation();
            var dividerPos = _correctAnswerIndex + 1;
            HighlightTile(0, dividerPos + 1);
            await LoadAndPlayAudio(Data.SyllableAudios[0].Audio, MixerGroupNames.VO, true);
            await UniTask.Delay(500);
            HighlightTile(dividerPos, _splitWord.Count + 1);
            await LoadAndPlayAudio(Data.SyllableAudios[1].Audio, MixerGroupNames.VO, true);
            await UniTask.Delay(500);
            await LoadAndPlayAudio(Data.WordAudio, MixerGroupNames.VO, true);
            CAFBTiles();
            await UniTask.Delay(1000);
        }

        /// <summary>
        /// Sets the size of the divider's starting holder (two levels up) to 10 by 100, reparents
        /// the divider into the correct split zone, centres it, widens that gap to SplitWidth and
        /// rebuilds before a 1.5 second pause.
        /// </summary>
        private async UniTask CorrectAnswerAnimation()
        {
            await UniTask.Delay(250);
            _containerView.UsedAnswerContainers[0].transform.parent.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(10, 100);
            _containerView.UsedAnswerContainers[0].transform.parent = _containerView.SplitDropZones[_correctAnswerIndex].transform;
            _containerView.UsedAnswerContainers[0].transform.localPosition = new Vector3(0, 0, 0);
            var dropzoneRect = _containerView.SplitDropZones[_correctAnswerIndex].transform.parent.GetComponent<RectTransform>();
            dropzoneRect.sizeDelta = new Vector2(SplitWidth, dropzoneRect.sizeDelta.y);
            RebuildHorizontalLayout();
            await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
        }

        /// <summary>
        /// Returns the index of the first full split zone; with none full it returns 0, the same as
        /// when gap 0 is full.
        /// </summary>
        private int GetDividerPosition()
        {
            for(var i = 0; i < _dropZones.Count; i++)
            {
                if(_dropZones[i].IsFull)
                {
                    return i;
                }
            }

            return 0; //should not happen.
        }

        /// <summary>
        /// Hides the read-along button and returns every placed divider to its origin, which runs
        /// OnReturnedToOrigin.
        /// </summary>
        private void ResetDivider()
        {
            _readAlongButton.GameObject.SetActive(false);
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
        }

        private void SetCVHighlight(bool highlight)
        {
            foreach(var dropzone in _dropzoneRefCarriers)
            {
                dropzone.Image.enabled = highlight;
            }
        }

        /// <summary>
        /// The null-conditional covers destruction before injection; both deregistrations run here
        /// in addition to OnDeinit.
        /// </summary>
        private void OnDestroy()
        {
            _gameBlockEvent?.DeRegister(OnGameBlockEventTriggered);
            _dragAndDropService.UnregisterInputChangedCallback(OnViewInputChange);
        }
    }
}
