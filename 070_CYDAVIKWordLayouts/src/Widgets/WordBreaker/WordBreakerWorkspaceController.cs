/*
 * Runs a word-breaking activity. The full word, made of all correct answers joined, is shown as
 * one large tile. Dragging a splitter across a gap between characters hides that tile and shows
 * two pooled tiles holding the text on each side of the gap. OnInit wires events, cameras and the
 * drag schema, then SetupWorkspace builds the splitter, a particle pool, the question tile and a
 * pool of prefix and suffix tiles. Screen-space limits and break zones are cached on the first
 * drag, and OnDrag keeps swapping pooled tiles as the splitter crosses gaps, rejoining them into
 * the whole tile when it leaves the pair. IsInputValid and IsCorrect judge the current pair, and
 * TriggerEvent plays the feedback sequences; the third one moves the splitter to the right gap
 * itself.
 */
using System.Collections.Generic;
using System;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.DragAndDrop.Code;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.ActivityFramework;

namespace CYDAVIK.WordLayouts.Widgets.WordBreaker
{
    public class WordBreakerWorkspaceController : WorkspaceController<WordBreakerWorkspaceData>
    {
        /// <summary>
        /// A horizontal screen-space span between the centres of two neighbouring characters of a
        /// tile. While the splitter's screen x lies inside it, the tile breaks between
        /// LeftCharIndex and RightCharIndex. For "cat" there are two zones, (0,1) and (1,2).
        /// </summary>
        private class TileBreakZoneData
        {
            public float LeftBoundLimit;
            public float RightBoundLimit;
            public int LeftCharIndex;
            public int RightCharIndex;

            public TileBreakZoneData(float leftBoundLimit, float rightBoundLimit, int leftCharIndex, int rightCharIndex)
            {
                LeftBoundLimit = leftBoundLimit;
                RightBoundLimit = rightBoundLimit;
                LeftCharIndex = leftCharIndex;
                RightCharIndex = rightCharIndex;
            }

            /// <summary>
            /// Both ends are inclusive, and neighbouring zones share an edge, since zone i ends
            /// where zone i+1 begins. An x exactly on that edge matches whichever zone comes first
            /// in the list.
            /// </summary>
            public bool IsXPositionWithinBreakZone(float xPos)
            {
                return xPos >= LeftBoundLimit && xPos <= RightBoundLimit;
            }
        }

        [SerializeField] private Transform _tileParent;
        /// <summary>
        /// Their screen positions are cached on the first drag. The question limits clamp where the
        /// restored whole tile may be centred, and the split limits bound how far the outer edges
        /// of the two split tiles may reach.
        /// </summary>
        [SerializeField] private Transform _questionTileLeftLimitTransform;
        [SerializeField] private Transform _questionTileRightLimitTransform;
        [SerializeField] private Transform _splitTileLeftLimitTransform;
        [SerializeField] private Transform _splitTileRightLimitTransform;
        /// <summary>
        /// Pooled tiles sit under this parent, which is deactivated once the pool is built.
        /// Reparenting a tile here hides it, and reparenting it to _tileParent shows it again.
        /// </summary>
        [SerializeField] private Transform _tilePoolParent;
        [SerializeField] private Transform _breakerParent;
        [SerializeField] private Transform _particlePoolParent;
        [SerializeField] private GameObject _breakerImageObject;
        [SerializeField] private GameObject _particleEffectPrefab;
        /// <summary>
        /// Moved at run time to the correct break point and used as the target the splitter tweens
        /// to in the third wrong-answer feedback.
        /// </summary>
        [SerializeField] private Transform _wafb3SplitTransform;

        /// <summary>
        /// Gap in screen pixels between the two split tiles, half of it on each side of the drag x.
        /// With a drag at x 500, the left tile's right edge sits at 490 and the right tile's left
        /// edge at 510.
        /// </summary>
        private const float _breakSpace = 20;
        /// <summary>
        /// Size of the particle pool, so at most this many bursts can play at once; a trigger while
        /// all are playing shows nothing.
        /// </summary>
        private const int _maxParticleVfxCount = 10;
        private const string _wafb3DivideHereAddressableKey = "GlobalVo_WeNeedToDivideTheWordHere";

        private Camera _activityCamera;
        private ITemplatesAudioService _templatesAudioService;
        private IRuntimeDataService _runtimeDataService;
        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider;
        private ITileFactory _tileFactory;
        private IDragAndDropService _dragAndDropService;
        private GameBlockEvent _gameBlockEvent;
        private IManipulativeRegistrationService _manipulativeRegistrationService;
        private ActivityEvents _activityEvents;

        /// <summary>
        /// Zones for the whole tile and for each split tile. CreateBreakZones rebuilds a list each
        /// time its tile is placed, because the zones are in screen coordinates and move with the
        /// tile.
        /// </summary>
        private List<TileBreakZoneData> _questionTileBreakZones = new List<TileBreakZoneData>();
        private List<TileBreakZoneData> _leftTileBreakZones = new List<TileBreakZoneData>();
        private List<TileBreakZoneData> _rightTileBreakZones = new List<TileBreakZoneData>();
        /// <summary>
        /// Keyed by tile text. A list is needed because a prefix and a suffix can share text:
        /// "abab" split in the middle gives "ab" twice, so two tiles sit under one key. Tiles are
        /// never removed from the lists; being in the pool only means being parented under
        /// _tilePoolParent.
        /// </summary>
        private Dictionary<string, List<ITile>> _tilePool = new Dictionary<string, List<ITile>>();
        private List<GameObject> _particleVfxGoPool = new List<GameObject>();
        private List<ParticleSystem> _particleVfxPsPool = new List<ParticleSystem>();

        /// <summary>
        /// Set by the first drag begin, which caches the screen positions and question-tile break
        /// zones and width once. The cached limits and width are not recomputed after later camera
        /// or layout changes.
        /// </summary>
        private bool _questionTileSetupComplete;
        private WordBreakerDragAndDropSchemaConfigData _wordBreakerDragAndDropSchemaConfigData;
        private Vector3 _questionTileStartingWorldPos;
        private Vector3 _questionTileReferenceScreenPos;
        private float _questionTileMeshWidthInScreenCoords;
        private IDragItem _breakerSplitterDragItem;
        private IManipulativeObject _questionTileManipulative;
        /// <summary>
        /// True between drag begin and drag end; IsInputValid refuses input while it is set.
        /// </summary>
        private bool _isDraggingBreaker;
        private Vector3 _questionTileLeftLimitScreenPos;
        private Vector3 _questionTileRightLimitScreenPos;
        private Vector3 _splitTileLeftLimitScreenPos;
        private Vector3 _splitTileRightLimitScreenPos;
        /// <summary>
        /// Screen x of the left split tile's left edge and of the right split tile's right edge.
        /// OnDrag treats a splitter outside this range as leaving the pair and restores the whole
        /// tile.
        /// </summary>
        private float _leftTileLeftSideScreenXPos;
        private float _rightTileRightSideScreenXPos;
        private ITile _questionTile;
        private ITile _leftTile;
        private ITile _rightTile;
        /// <summary>
        /// Holds only the latest non-waiting sound from LoadAndPlayAudio; it is cleared when that
        /// sound completes or is stopped.
        /// </summary>
        private SoundPlayInstance _currentSound;
        /// <summary>
        /// Prompt replay started after wrong-answer feedback; IsCorrect stops it if it is still
        /// tracked.
        /// </summary>
        private SoundPlayInstance _promptVo;
        private List<string> _roundLabels;
        /// <summary>
        /// Block and pause are kept as separate flags so input comes back only when both are
        /// cleared.
        /// </summary>
        private bool _isBlocked;
        private bool _isPaused;



        /// <summary>
        /// Zenject supplies the services through this method; every other method in the class reads
        /// them from these fields.
        /// </summary>
        [Inject]
        private void InjectDependencies(ITemplatesAudioService audioService,
            IRuntimeDataService runtimeDataService,
            ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider,
            ITileFactory tileFactory,
            IDragAndDropService dragAndDropService,
            GameBlockEvent gameBlockEvent,
            IManipulativeRegistrationService manipulativeRegistrationService,
            ActivityEvents activityEvents)
        {
            _templatesAudioService = audioService;
            _runtimeDataService = runtimeDataService;
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
            _tileFactory = tileFactory;
            _dragAndDropService = dragAndDropService;
            _gameBlockEvent = gameBlockEvent;
            _manipulativeRegistrationService = manipulativeRegistrationService;
            _activityEvents = activityEvents;
        }

        /// <summary>
        /// Registers for block and pause first, then adds physics raycasters so the question tile
        /// on Activity3DPerspective can be tapped and the splitter dragged on Drag3DPerspective. It
        /// then registers the drag schema and builds the workspace. The camera stored here is used
        /// for every world and screen conversion in this class.
        /// </summary>
        protected override async UniTask OnInit()
        {
            _gameBlockEvent.Register(OnGameBlockEvent);
            _activityEvents.PauseEvent.Register(OnPauseEvent);


            // A single-element list reused for every round-specific audio request.
            _roundLabels = new() { _runtimeDataService.RuntimeData.AddressableRoundLabel };

            //Get the Activity3DPerspective camera for managing positional data in the OnDrag function
            _activityCamera = _templateCameraUtilitiesProvider.GetStackOverlayCameraForCameraLayer("Activity3DPerspective");

            //raycaster setup on Activity3DPerspective image tracking targets use a PhysicsRaycaster
            _templateCameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Activity3DPerspective", CameraUtilities.API.Enums.PhysicsRaycasterType.Raycaster3D);
            
            //setting up the drag on the overlay camera in the Drag3DPerspective camera layer.
            _templateCameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Drag3DPerspective", CameraUtilities.API.Enums.PhysicsRaycasterType.Raycaster3D);
            
            //initializing the drag and drop service with the correct schema.
            var root = _templateCameraUtilitiesProvider.GetRootParentTransformForCameraLayer("Drag3DPerspective");
            // This config instance is kept so its TweenTime, DragScale and DefaultScale can drive
            // the splitter tweens later.
            _wordBreakerDragAndDropSchemaConfigData = new WordBreakerDragAndDropSchemaConfigData();
            _dragAndDropService.RegisterDragAndDropSchema<WorkBreakerDragAndDropSchema>(root, _wordBreakerDragAndDropSchemaConfigData);

            await SetupWorkspace();
        }

        /// <summary>
        /// Undoes OnInit: raycasters, drag components and callbacks, the tap listener, the schema
        /// and the event registrations. It dereferences the splitter and the question-tile
        /// manipulative, so SetupWorkspace must have finished.
        /// </summary>
        protected override UniTask OnDeinit()
        {
            _templateCameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer("Activity3DPerspective");
            _templateCameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer("Drag3DPerspective");
            _dragAndDropService.UnregisterAllDragComponents();
            _breakerSplitterDragItem.UnregisterOnDragBeginCallback(OnDragBegin);
            _breakerSplitterDragItem.UnregisterOnDragCallback(OnDrag);
            _breakerSplitterDragItem.UnregisterOnDragEndCallback(OnDragEnd);
            _questionTileManipulative.RemoveClickListener(OnTileTapped);
            _dragAndDropService.UnregisterDragAndDropSchema();

            _gameBlockEvent.DeRegister(OnGameBlockEvent);
            _activityEvents.PauseEvent.DeRegister(OnPauseEvent);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Input counts as an answer only when the splitter is at rest and the word is shown as two
        /// split tiles rather than the whole tile.
        /// </summary>
        public override bool IsInputValid()
        {
            if (_isDraggingBreaker)
                return false;

            return _leftTile != null && _rightTile != null && !_questionTile.GameObject.activeInHierarchy;
        }
    
        /// <summary>
        /// Compares with ordinal string equality, so case and characters must match exactly. For
        /// answers "sun" and "set", only the pair "sun" | "set" is correct. Only the first two
        /// correct answers are checked.
        /// </summary>
        public override bool IsCorrect()
        {
            if(_promptVo != null)
            {
                _promptVo.Stop();
            }
            return System.String.Equals(_leftTile.Text, Data.CorrectAnswers[0]) && System.String.Equals(_rightTile.Text, Data.CorrectAnswers[1]);
        }

        private void OnGameBlockEvent(bool isBlocked)
        {
            _isBlocked = isBlocked;
            OnPauseOrBlock();
        }

        private void OnPauseEvent(bool isPaused)
        {
            _isPaused = isPaused;
            OnPauseOrBlock();
        }

        /// <summary>
        /// Input is enabled only when the activity is neither blocked nor paused. The null check
        /// covers events that arrive before SetupMainTile registers the tile; that method reads the
        /// same flags when it does.
        /// </summary>
        private void OnPauseOrBlock()
        {
            var inputValid = !_isBlocked && !_isPaused;
            _dragAndDropService.Interactable = inputValid;
            if (_questionTileManipulative != null)
                _questionTileManipulative.Interactable = inputValid;
        }

        /// <summary>
        /// The word is all correct answers joined in order, e.g. "sun" + "set" = "sunset". The main
        /// tile must exist before the split pool is built, because SetupTileSplitPool reads its
        /// colour and text length.
        /// </summary>
        private async UniTask SetupWorkspace()
        {
            string wordToBreak = string.Empty;
            foreach(string answer in Data.CorrectAnswers)
            {
                wordToBreak += answer;
            }

            SetupSplitterDragObject();

            SetupParticlePool();

            //Setup Coroutine for large font tile prefab, change one word tile object into word tile object based on phoneme type
            await SetupMainTile(wordToBreak);


            //Get length of word for the complete word
            //Create small font tile prefab object pool based on number of possible breaks with parent "Tile Parent of small font tiles"
            //Setup Coroutine for small font tile prefabs for one word on prefabs in pool based on number of splits possible and their positioning via bounding box
            //Set Break_New tiles to inactive 
            await SetupTileSplitPool(wordToBreak);
        }
    
        private void SetupSplitterDragObject()
        {
            // Registered with an empty key; the drag callbacks below are what drive the breaking.
            _breakerSplitterDragItem = _dragAndDropService.RegisterDragItem<DefaultDragItem>(_breakerImageObject, string.Empty);

            // Register drag callbacks
            _breakerSplitterDragItem.RegisterOnDragBeginCallback(OnDragBegin);
            _breakerSplitterDragItem.RegisterOnDragCallback(OnDrag);
            _breakerSplitterDragItem.RegisterOnDragEndCallback(OnDragEnd);
            _isDraggingBreaker = false;
        }

        /// <summary>
        /// Each instance starts stopped, because TriggerTileParticleEffect treats isStopped as
        /// meaning the slot is free.
        /// </summary>
        private void SetupParticlePool()
        {
            for(int i = 0; i < _maxParticleVfxCount; i++)
            {
                var particle = Instantiate(_particleEffectPrefab, _particlePoolParent);
                _particleVfxGoPool.Add(particle);
                var ps = particle.GetComponentInChildren<ParticleSystem>();
                _particleVfxPsPool.Add(ps);
                ps.Stop();
            }
        }

        /// <summary>
        /// _tileParent's world position is recorded as the tile's home, used whenever the whole
        /// tile is restored to its start. Interactivity is set from the current flags because block
        /// or pause events may already have arrived.
        /// </summary>
        private async UniTask SetupMainTile(string wordToBreak)
        {
            //Setup Coroutine for large font tile prefab, change one word tile object into word tile object based on phoneme type
            TileData tileData = new TileData(wordToBreak);
            tileData.TileMaterialColor = Data.TileColor;
            tileData.PhonemeType = Data.PhonemeType;

            var tile = await _tileFactory.CreateLargeFontTile(tileData, _tileParent);
            _questionTile = tile;
            _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", _questionTile.GameObject);
            _questionTileStartingWorldPos = _tileParent.position;

            //register the tile for tap
            _questionTileManipulative = _manipulativeRegistrationService.RegisterGameObjectAsManipulative(_questionTile.GameObject);
            _questionTileManipulative.AddClickListener(OnTileTapped);
            _questionTileManipulative.Interactable = !_isBlocked && !_isPaused;
        }

        /// <summary>
        /// Measures the whole tile's width in screen pixels by projecting its mesh bounds' max and
        /// min corners and subtracting their x values. ShowOriginalTile uses half of this width to
        /// place the tile beside the drag point.
        /// </summary>
        private void SetupMainTileMeshInfo()
        {
            _questionTileReferenceScreenPos = _activityCamera.WorldToScreenPoint(_questionTile.GameObject.transform.position);
            var meshBounds = _questionTile.GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            _questionTileMeshWidthInScreenCoords = _activityCamera.WorldToScreenPoint(meshBounds.bounds.max).x - _activityCamera.WorldToScreenPoint(meshBounds.bounds.min).x;
        }

        /// <summary>
        /// Creates one tile for each prefix and suffix at every split position, so any split
        /// reachable by dragging already exists. For "sun" the loop runs twice: "s" and "un", then
        /// "su" and "n". The suffix length comes from the question tile's text, so SetupMainTile
        /// must run first. Breaking a split tile again still yields a prefix and a suffix of the
        /// full word, so every lookup in GetTilesFromPool finds its key.
        /// </summary>
        private async UniTask SetupTileSplitPool(string wordToBreak)
        {
            _tilePool.Clear();
            int wordLength = wordToBreak.Length;
            for (int i = 0; i < wordLength - 1; i++)
            {
                //create left tile
                string leftTileText = wordToBreak.Substring(0, i + 1);
                TileData leftTileData = new TileData(leftTileText);
                leftTileData.TileMaterialColor = _questionTile.Color;

                var tile = await _tileFactory.CreateLargeFontTile(leftTileData, _tilePoolParent);
                tile.GameObject.transform.localPosition = Vector3.zero;
                _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", tile.GameObject);
                if(_tilePool.ContainsKey(leftTileText))
                    _tilePool[leftTileText].Add(tile);
                else
                    _tilePool.Add(leftTileText, new List<ITile>() { tile });

                //create right tile
                string rightTileText = wordToBreak.Substring(i + 1, _questionTile.Text.Length - (i + 1));
                TileData rightTileData = new TileData(rightTileText);
                rightTileData.TileMaterialColor = _questionTile.Color;

                var tile2 = await _tileFactory.CreateLargeFontTile(rightTileData, _tilePoolParent);
                tile2.GameObject.transform.localPosition = Vector3.zero;
                _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", tile2.GameObject);
                if (_tilePool.ContainsKey(rightTileText))
                    _tilePool[rightTileText].Add(tile2);
                else
                    _tilePool.Add(rightTileText, new List<ITile>() { tile2 });
            }

            // Waits for the end of the frame, then deactivates the pool parent, which hides every
            // pooled tile at once.
            await UniTask.WaitForEndOfFrame();
            _tilePoolParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds one zone per gap between consecutive characters, from the TextMeshPro layout of
        /// the tile at its current position. Each character's x is the screen midpoint of its
        /// bottom-left and bottom-right corners. A zone therefore runs from the centre of character
        /// i to the centre of character i+1. A tile with one character or none gets no zones and
        /// cannot be broken.
        /// </summary>
        private void CreateBreakZones(ITile tileToBreak, List<TileBreakZoneData> breakZoneDatas)
        {
            //clear out break zones
            breakZoneDatas.Clear();
            //create new break zones
            int charCount = tileToBreak.TextMeshPro.textInfo.characterCount;
            if (charCount <= 1)
                return;

            var charInfo = tileToBreak.TextMeshPro.textInfo.characterInfo;
            for (int i = 0; i < charCount - 1; i++)
            {
                var leftCharInfo = charInfo[i];
                var o1 = tileToBreak.GameObject.transform.TransformPoint(leftCharInfo.bottomRight); //(Bottom Right Corner)
                var o2 = tileToBreak.GameObject.transform.TransformPoint(leftCharInfo.bottomLeft); //(Bottom Left Corner)
                float leftCharBoundLimitX = (_activityCamera.WorldToScreenPoint(o1).x + _activityCamera.WorldToScreenPoint(o2).x) / 2;

                var rightCharInfo = charInfo[i + 1];
                var o3 = tileToBreak.GameObject.transform.TransformPoint(rightCharInfo.bottomRight); //(Bottom Right Corner)
                var o4 = tileToBreak.GameObject.transform.TransformPoint(rightCharInfo.bottomLeft); //(Bottom Left Corner)
                float rightCharBoundLimitX = (_activityCamera.WorldToScreenPoint(o3).x + _activityCamera.WorldToScreenPoint(o4).x) / 2;

                // Indices are local to this tile's own text, which is how BreakTile cuts a split
                // tile as well as the whole word.
                TileBreakZoneData boundData = new TileBreakZoneData(leftCharBoundLimitX, rightCharBoundLimitX, i, i + 1);
                breakZoneDatas.Add(boundData);
            }
        }

        /// <summary>
        /// Sends the splitter home with interactivity restored and puts the whole tile back at its
        /// start position, returning any split tiles to the pool.
        /// </summary>
        public override UniTask OnReset()
        {
            //reset tile and splitter
            ReturnSplitterToOrigin(true);
            ShowOriginalTile(_questionTileStartingWorldPos);

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Plays the word audio without waiting for it, so through LoadAndPlayAudio a second tap
        /// stops the first playback.
        /// </summary>
        private void OnTileTapped(GameObject o)
        {
            LoadAndPlayAudio(Data.TileWordAudio, MixerGroupNames.VO, false).Forget();
            _questionTile.PlayAnimation(TilesAnimationType.Tap);
        }

        /// <summary>
        /// On the first drag only, converts the four limit transforms to screen space and builds
        /// the whole tile's break zones and screen width.
        /// </summary>
        private void OnDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            if (!_questionTileSetupComplete)
            {
                _questionTileSetupComplete = true;
                _questionTileLeftLimitScreenPos = _activityCamera.WorldToScreenPoint(_questionTileLeftLimitTransform.position);
                _questionTileRightLimitScreenPos = _activityCamera.WorldToScreenPoint(_questionTileRightLimitTransform.position);
                _splitTileLeftLimitScreenPos = _activityCamera.WorldToScreenPoint(_splitTileLeftLimitTransform.position);
                _splitTileRightLimitScreenPos = _activityCamera.WorldToScreenPoint(_splitTileRightLimitTransform.position);
                CreateBreakZones(_questionTile, _questionTileBreakZones);
                SetupMainTileMeshInfo();
            }
            // The flag is set before InvokeOnInputChange, so IsInputValid reports false for the
            // whole drag.
            _isDraggingBreaker = true;
            InvokeOnInputChange();
        }

        private void OnDrag(IDragItem dragItem, PointerEventData pointerEventData)
        {
            // The splitter's own screen position, not the pointer's, is compared against the
            // zones.
            var dragScreenPos = pointerEventData.pressEventCamera.WorldToScreenPoint(dragItem.Transform.position);

            // The question tile's active state tells which mode the drag is in: whole tile shown,
            // or split pair shown.
            if (_questionTile.GameObject.activeInHierarchy)
            {
                foreach (var questionBounds in _questionTileBreakZones)
                {
                    if (questionBounds.IsXPositionWithinBreakZone(dragScreenPos.x))
                    {
                        TriggerTileParticleEffect(dragScreenPos);

                        //question tile is no longer visible. Important to refer to this when getting drag input
                        _questionTile.GameObject.SetActive(false);
                        BreakTile(_questionTile, questionBounds, dragScreenPos.x);
                        return;
                    }
                }
            }
            else
            {
                //we are out of bounds (horizontally) for our two tiles, reset and we will check again below.
                if(dragScreenPos.x < _leftTileLeftSideScreenXPos || dragScreenPos.x > _rightTileRightSideScreenXPos)
                {
                    // The whole tile reappears beside the drag point, on the side where the
                    // splitter left the pair.
                    ShowOriginalTile(dragScreenPos.x);
                    return;
                }

                // The left tile is checked first. A break there rebuilds both zone lists through
                // GetTilesFromPool and then this loop stops, after which the right-tile zones are
                // still checked.
                foreach (var leftBounds in _leftTileBreakZones)
                {
                    if (leftBounds.IsXPositionWithinBreakZone(dragScreenPos.x))
                    {
                        TriggerTileParticleEffect(dragScreenPos);
                        BreakTile(_leftTile, leftBounds, dragScreenPos.x);
                        break;
                    }
                }

                foreach (var rightBounds in _rightTileBreakZones)
                {
                    if (rightBounds.IsXPositionWithinBreakZone(dragScreenPos.x))
                    {
                        TriggerTileParticleEffect(dragScreenPos);
                        BreakTile(_rightTile, rightBounds, dragScreenPos.x);
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Viewport coordinates run from 0 to 1 across the camera view, so the check catches a
        /// splitter dropped at or beyond any edge. A drop past the right edge also rejoins the
        /// split tiles, and a drop past any edge sends the splitter home. A drop inside the view
        /// leaves the splitter and tiles where they are.
        /// </summary>
        private void OnDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _isDraggingBreaker = false;
            var dragViewpotPos = pointerEventData.pressEventCamera.WorldToViewportPoint(dragItem.Transform.position);
            if (dragViewpotPos.x <= 0 || dragViewpotPos.y <= 0 || dragViewpotPos.x >= 1 || dragViewpotPos.y >= 1)
            {
                if (dragViewpotPos.x >= 1)
                {
                    //we're finished with our newly broken tiles, lets go back to our first tile!
                    ShowOriginalTile(_questionTileStartingWorldPos);
                }
                //animate splitter back home and re-enable interactivity
                ReturnSplitterToOrigin();
            }
            InvokeOnInputChange();
        }

        /// <summary>
        /// Disables the splitter for the tween and sets its interactivity to the argument when the
        /// tween completes; passing false keeps it locked afterwards.
        /// </summary>
        private void ReturnSplitterToOrigin(bool restoreInteractivityAfterMove = true)
        {
            _breakerSplitterDragItem.Interactable = false;
            _breakerSplitterDragItem.TweenTo(_wordBreakerDragAndDropSchemaConfigData.TweenTime, _breakerParent, 
                () => { _breakerSplitterDragItem.Interactable = restoreInteractivityAfterMove; });
        }

        /// <summary>
        /// Uses the first stopped particle system; if all are playing, no burst is shown. The
        /// effect moves under _tileParent to the drag's screen x but keeps the prefab's screen y
        /// and depth, so ScreenToWorldPoint lands on the prefab's plane.
        /// </summary>
        private void TriggerTileParticleEffect(Vector3 dragScreenPos)
        {
            foreach(ParticleSystem ps in _particleVfxPsPool)
            {
                if(ps.isStopped)
                {
                    //get the screen space for our particle effect so that we can convert back to world space using the 'drag screen pos' AKA 'x position'
                    //Note that we want to maintain the z depth by using the values that the particle effect is given.
                    //This way, no matter where the particle effect is moved that z depth is maintained.
                    var particleWorldPos = _particleEffectPrefab.transform.position;
                    var particleScreenPos = _activityCamera.WorldToScreenPoint(particleWorldPos);
                    var newParticleScreenPos = new Vector3(dragScreenPos.x, particleScreenPos.y, particleScreenPos.z);
                    
                    //convert back to world position
                    var newParticleWorldPos = _activityCamera.ScreenToWorldPoint(newParticleScreenPos);

                    // IndexOf can map a particle system to its GameObject because
                    // SetupParticlePool filled both lists in the same order.
                    var index = _particleVfxPsPool.IndexOf(ps);
                    var particle = _particleVfxGoPool[index];
                    particle.transform.SetParent(_tileParent);
                    particle.transform.position = newParticleWorldPos;

                    ps.Play();

                    break;
                }
            }
        }

        /// <summary>
        /// Places the whole tile beside where the splitter left the split pair. Left of the pair,
        /// the tile's centre goes half a gap plus half its width to the right of the drag x; right
        /// of the pair, the same distance to the left. For drag x 100 and width 300: 100 + 10 + 150
        /// = 260. An x between the edges leaves xPos at 0, which the left-limit clamp then
        /// replaces.
        /// </summary>
        private void ShowOriginalTile(float dragScreenXPos)
        {
            float xPos = 0;
            if (dragScreenXPos < _leftTileLeftSideScreenXPos)
                xPos = dragScreenXPos + _breakSpace / 2 + _questionTileMeshWidthInScreenCoords / 2;
            else if (dragScreenXPos > _rightTileRightSideScreenXPos)
                xPos = dragScreenXPos - _breakSpace / 2 - _questionTileMeshWidthInScreenCoords / 2;

            Vector3 screenPos = new Vector3(xPos, _questionTileReferenceScreenPos.y, _questionTileReferenceScreenPos.z);
            // When clamped, the whole limit position replaces the computed one, so y and depth
            // also come from the limit transform.
            if(screenPos.x < _questionTileLeftLimitScreenPos.x)
                screenPos = _questionTileLeftLimitScreenPos;
            else if (screenPos.x > _questionTileRightLimitScreenPos.x)
                screenPos = _questionTileRightLimitScreenPos;

            Vector3 worldPos = _activityCamera.ScreenToWorldPoint(screenPos);
            _questionTile.GameObject.transform.position = worldPos;
            _questionTile.GameObject.SetActive(true);
            
            // Split tiles are returned before the question tile's zones are rebuilt at its new
            // position.
            ReturnBrokenTilesToPool();
            CreateBreakZones(_questionTile, _questionTileBreakZones);
            TriggerTileParticleEffect(screenPos);
        }

        /// <summary>
        /// Restores the whole tile at a given world position, which callers use to send it back to
        /// its start; the rest matches the overload above.
        /// </summary>
        private void ShowOriginalTile(Vector3 worldPos)
        {
            _questionTile.GameObject.transform.position = worldPos;
            _questionTile.GameObject.SetActive(true);
            var screenPos = _activityCamera.WorldToScreenPoint(worldPos);

            ReturnBrokenTilesToPool();
            CreateBreakZones(_questionTile, _questionTileBreakZones);
            TriggerTileParticleEffect(screenPos);
        }

        /// <summary>
        /// Hides the split tiles by reparenting them under the inactive pool parent. Clearing the
        /// references lets IsInputValid and BreakTile read null as "no split pair".
        /// </summary>
        private void ReturnBrokenTilesToPool()
        {
            if(_leftTile != null)
            {
                _leftTile.GameObject.transform.SetParent(_tilePoolParent);
                _leftTile = null;
            }
            
            if(_rightTile != null)
            {
                _rightTile.GameObject.transform.SetParent(_tilePoolParent);
                _rightTile = null;
            }
        }

        /// <summary>
        /// The zone's indices give the cut: "sunset" at zone (2,3) gives "sun" and "set". When a
        /// split tile is broken, the other tile's text is joined back on. Breaking left tile
        /// "sunse" (right tile "t") at zone (2,3) gives "sun" and "se" + "t" = "set". Both old
        /// tiles are returned first so the pool lookups can reuse them.
        /// </summary>
        private void BreakTile(ITile tileToBreak, TileBreakZoneData breakZoneData, float dragScreenXPos)
        {
            string leftTileText = tileToBreak.Text.Substring(0, breakZoneData.LeftCharIndex + 1);
            string rightTileText = tileToBreak.Text.Substring(breakZoneData.RightCharIndex, tileToBreak.Text.Length - breakZoneData.RightCharIndex);

            if (tileToBreak == _leftTile)
            {
                // The other tile's text is read before ReturnBrokenTilesToPool clears its
                // reference.
                rightTileText += _rightTile.Text;
                ReturnBrokenTilesToPool();
            }
            else if (tileToBreak == _rightTile)
            {
                leftTileText = _leftTile.Text + leftTileText;
                ReturnBrokenTilesToPool();
            }

            GetTilesFromPool(leftTileText, rightTileText, dragScreenXPos);
        }

        /// <summary>
        /// Takes the first pooled tile for each text and places the pair around the drag x. The
        /// left tile's centre is drag x minus half the gap minus half its width, and it is shifted
        /// right if its left edge would pass the split left limit. E.g. drag 500, width 200 gives
        /// centre 390 and edge 290; with a limit at 320 the centre becomes 420 and the edge 320.
        /// The right tile is mirrored against the right limit, and each tile's zones and outer edge
        /// are recorded.
        /// </summary>
        private void GetTilesFromPool(string leftTileText, string rightTileText, float dragScreenXPos)
        {
            _leftTile = _tilePool[leftTileText][0];
            // The true argument includes inactive children, which pooled tiles are while under the
            // inactive pool parent.
            var leftMeshBounds = _leftTile.GameObject.GetComponentInChildren<SkinnedMeshRenderer>(true);
            float leftTileMeshWidthInScreenCoords = _activityCamera.WorldToScreenPoint(leftMeshBounds.bounds.max).x - _activityCamera.WorldToScreenPoint(leftMeshBounds.bounds.min).x;

            var leftTileScreenSpreadX = dragScreenXPos - _breakSpace / 2 - leftTileMeshWidthInScreenCoords / 2;

            //if our screen bounds are too wide, reevaluate the screen space for the left tile to be within bounds.
            var leftTileLeftBoundScale = new Vector3(leftTileScreenSpreadX - leftTileMeshWidthInScreenCoords / 2, _questionTileReferenceScreenPos.y, _questionTileReferenceScreenPos.z);
            if (leftTileLeftBoundScale.x < _splitTileLeftLimitScreenPos.x)
                leftTileScreenSpreadX = _splitTileLeftLimitScreenPos.x + leftTileMeshWidthInScreenCoords / 2;

            // Only x is computed; y and depth come from the whole tile's reference screen
            // position, so both split tiles sit on its row and depth.
            var worldPosLeft = _activityCamera.ScreenToWorldPoint(new Vector3(leftTileScreenSpreadX, _questionTileReferenceScreenPos.y, _questionTileReferenceScreenPos.z));

            _leftTile.GameObject.transform.SetParent(_tileParent);
            _leftTile.GameObject.transform.position = worldPosLeft;
            CreateBreakZones(_leftTile, _leftTileBreakZones);
            _leftTileLeftSideScreenXPos = leftTileScreenSpreadX - (leftTileMeshWidthInScreenCoords / 2);

            _rightTile = _tilePool[rightTileText][0];
            // When both halves have the same text they share one list, so the right half takes the
            // second tile; for "abab" split after "ab", the key "ab" holds two tiles.
            if (_rightTile == _leftTile)
                _rightTile = _tilePool[rightTileText][1];

            var rightMeshBounds = _rightTile.GameObject.GetComponentInChildren<SkinnedMeshRenderer>(true);
            float rightTileMeshWidthInScreenCoords = _activityCamera.WorldToScreenPoint(rightMeshBounds.bounds.max).x - _activityCamera.WorldToScreenPoint(rightMeshBounds.bounds.min).x;
        
            var rightTileScreenSpreadX = dragScreenXPos + _breakSpace / 2 + rightTileMeshWidthInScreenCoords / 2;

            //if our screen bounds are too wide, reevaluate the screen space for the right tile to be within bounds.
            var rightTileRightBoundScale = new Vector3(rightTileScreenSpreadX + rightTileMeshWidthInScreenCoords / 2, _questionTileReferenceScreenPos.y, _questionTileReferenceScreenPos.z);
            if (rightTileRightBoundScale.x > _splitTileRightLimitScreenPos.x)
                rightTileScreenSpreadX = _splitTileRightLimitScreenPos.x - rightTileMeshWidthInScreenCoords / 2;

            var worldPosRight = _activityCamera.ScreenToWorldPoint(new Vector3(rightTileScreenSpreadX, _questionTileReferenceScreenPos.y, _questionTileReferenceScreenPos.z));

            _rightTile.GameObject.transform.SetParent(_tileParent);
            _rightTile.GameObject.transform.position = worldPosRight;
            CreateBreakZones(_rightTile, _rightTileBreakZones);
            _rightTileRightSideScreenXPos = rightTileScreenSpreadX + (rightTileMeshWidthInScreenCoords / 2);
        }

        /// <summary>
        /// A null name or an unknown name plays nothing.
        /// </summary>
        public override async UniTask TriggerEvent(string eventName)
        {
            if (eventName == null)
                return;

            switch (eventName)
            {
                case nameof(CorrectAnswerFeedback):
                    await CorrectAnswerFeedback();
                    break;

                case nameof(WrongAnswerFeedbackOne):
                    await WrongAnswerFeedbackOne();
                    break;

                case nameof(WrongAnswerFeedbackTwo):
                    await WrongAnswerFeedbackTwo();
                    break;

                case nameof(WrongAnswerFeedbackThree):
                    await WrongAnswerFeedbackThree();
                    break;
            }
        }

        /// <summary>
        /// The submit SFX plays to its end first. The VO is then started without waiting, and its
        /// duration is split in half: the left tile celebrates during the first half and the right
        /// tile during the second.
        /// </summary>
        private async UniTask CorrectAnswerFeedback()
        {
            //load and play glow SFX, and wait til done
            await LoadAndPlayAudio("SFXCorrectSubmit", MixerGroupNames.SFX, true, false);

            //then play Sdff_Good, set a delay based on sfx length.
            var sound = await _templatesAudioService.PlayAudio(Data.CorrectAnswerFeedbackAudioAddressableKey, null, MixerGroupNames.VO);
            var soundLength = sound.Duration;

            //set tiles into correct state and animations. but do not wait, as we want them to animate until this function is over.
            _leftTile.PlayAnimation(TilesAnimationType.Celebrate);
            await UniTask.Delay(TimeSpan.FromSeconds(soundLength / 2)); //play halfway into the sound clip.
            _leftTile.PlayAnimation(TilesAnimationType.IdleGrowIn);
            _rightTile.PlayAnimation(TilesAnimationType.Celebrate);
            await UniTask.Delay(TimeSpan.FromSeconds(soundLength / 2)); //play the rest of the sound clip
            _rightTile.PlayAnimation(TilesAnimationType.IdleGrowIn);
        }

        /// <summary>
        /// The incorrect animations start without waiting, the two audio clips play in order, and
        /// then the prompt is replayed.
        /// </summary>
        private async UniTask WrongAnswerFeedbackOne()
        {
            //set tile in 'incorrect tile answer' state and play animation, but no need to await?
            _leftTile.PlayAnimation(TilesAnimationType.Incorrect);
            _rightTile.PlayAnimation(TilesAnimationType.Incorrect);

            //load and play whoosh wrong SFX
            await LoadAndPlayAudio("SFXIncorrectSubmit", MixerGroupNames.SFX, true, false);
            //load and play no no no VO
            await LoadAndPlayAudio("GlobalVo_NiceTryTryAgain", MixerGroupNames.VO, true, false);

            // ReplayPromptVo is async void, so this method returns without waiting for the prompt.
            ReplayPromptVo();
        }

        private async UniTask WrongAnswerFeedbackTwo()
        {
            //set tile in 'incorrect tile answer' state and play animation, but no need to await?
            _leftTile.PlayAnimation(TilesAnimationType.Incorrect);
            _rightTile.PlayAnimation(TilesAnimationType.Incorrect);

            //load and play whoosh wrong SFX
            await LoadAndPlayAudio("SFXIncorrectSubmit", MixerGroupNames.SFX, true, false);
            //load and play no no no VO
            await LoadAndPlayAudio("GlobalVo_NotQuite", MixerGroupNames.VO, true, false);
            //load and play 'feedback two' VO
            await LoadAndPlayAudio(Data.WrongAnswerFeedbackTwoAudioAddressableKey, MixerGroupNames.VO, true, false);

            ReplayPromptVo();
        }

        /// <summary>
        /// Resets the attempt and demonstrates the answer. After the right tile's incorrect
        /// animation ends, the splitter goes home locked and the whole tile is restored. Two VO
        /// lines play, then the splitter moves to the correct gap, which breaks the tile. Finally
        /// the pair celebrates over the closing VO, timed as in CorrectAnswerFeedback.
        /// </summary>
        private async UniTask WrongAnswerFeedbackThree()
        {
            //set tile in 'incorrect tile answer' state and play animation, but no need to await?
            LoadAndPlayAudio("SFXIncorrectSubmit", MixerGroupNames.SFX, true, false);
            _leftTile.PlayAnimation(TilesAnimationType.Incorrect);
            //await to complete animation of second tile so that it can be reverted back into splitter without immediately reverting back.
            await _rightTile.PlayAnimation(TilesAnimationType.Incorrect);

            //move splitter back to origin with no re-activating interactivity.
            ReturnSplitterToOrigin(false);

            //revert tiles back to originals
            ShowOriginalTile(_questionTileStartingWorldPos);

            //play audio for 'wrong answer feedback three' and 'we need to divide here'
            await LoadAndPlayAudio("GlobalVo_LetsDoThisTogether", MixerGroupNames.VO, true, false);
            await LoadAndPlayAudio(_wafb3DivideHereAddressableKey, MixerGroupNames.VO, true, false);

            //move split tool to broken word via tweening movement
            await MoveSplitterToCorrectPosition();

            //then play audio for success! get length of audio to wait for.
            var correctWordSound = await _templatesAudioService.PlayAudio(Data.WrongAnswerFeedbackThreeAudioAddressableKey, null, MixerGroupNames.VO);
            var soundLength = correctWordSound.Duration;

            //set tiles into correct state and animations. but do not wait, as we want them to animate until this function is over.
            _leftTile.PlayAnimation(TilesAnimationType.Celebrate);
            await UniTask.Delay(TimeSpan.FromSeconds(soundLength / 2)); //play halfway into the sound clip.
            _leftTile.PlayAnimation(TilesAnimationType.IdleGrowIn);
            _rightTile.PlayAnimation(TilesAnimationType.Celebrate);
            await UniTask.Delay(TimeSpan.FromSeconds(soundLength / 2)); //play the rest of the sound clip
            _rightTile.PlayAnimation(TilesAnimationType.IdleGrowIn);
        }

        /// <summary>
        /// Scales the splitter up, moves it, then scales it back, waiting TweenTime after each step
        /// instead of awaiting the tween. The target x is halfway between the centres of the first
        /// answer's last character and the next character, the middle of the correct break zone.
        /// For "sun" + "set" that is between characters 2 and 3.
        /// </summary>
        private async UniTask MoveSplitterToCorrectPosition()
        {
            //scale split to larger
            var tweenTime = _wordBreakerDragAndDropSchemaConfigData.TweenTime;
            _breakerSplitterDragItem.TweenScale(tweenTime, _wordBreakerDragAndDropSchemaConfigData.DragScale);

            //wait for scale to finish
            await UniTask.Delay(TimeSpan.FromSeconds(tweenTime));

            //tween to the break position, using the splitter's y and z screen position as reference.
            var answer1 = Data.CorrectAnswers[0];
            var lastCharacterIndex = answer1.Length - 1;
            var charInfo = _questionTile.TextMeshPro.textInfo.characterInfo;
            
            var leftCharInfo = charInfo[lastCharacterIndex];
            var o1 = _questionTile.GameObject.transform.TransformPoint(leftCharInfo.bottomRight); //(Bottom Right Corner)
            var o2 = _questionTile.GameObject.transform.TransformPoint(leftCharInfo.bottomLeft); //(Bottom Left Corner)
            float leftCharBoundLimitX = (_activityCamera.WorldToScreenPoint(o1).x + _activityCamera.WorldToScreenPoint(o2).x) / 2;
            
            var rightCharInfo = charInfo[lastCharacterIndex + 1]; //+ 1 works because we know that the correct word will always have at least 2 characters.
            var o3 = _questionTile.GameObject.transform.TransformPoint(rightCharInfo.bottomRight); //(Bottom Right Corner)
            var o4 = _questionTile.GameObject.transform.TransformPoint(rightCharInfo.bottomLeft); //(Bottom Left Corner)
            float rightCharBoundLimitX = (_activityCamera.WorldToScreenPoint(o3).x + _activityCamera.WorldToScreenPoint(o4).x) / 2;

            float newScreenXPos = (rightCharBoundLimitX + leftCharBoundLimitX) / 2;
            // The splitter's current screen y and depth are kept, so only its x changes.
            var splitterWorldPosition = _breakerSplitterDragItem.Transform.position;
            var splitterScreenPos = _activityCamera.WorldToScreenPoint(splitterWorldPosition);
            var targetScreenPos = new Vector3(newScreenXPos, splitterScreenPos.y, splitterScreenPos.z);
            var targetWorldPos = _activityCamera.ScreenToWorldPoint(targetScreenPos);
            _wafb3SplitTransform.position = targetWorldPos;
            _breakerSplitterDragItem.TweenTo(tweenTime, _wafb3SplitTransform);

            //wait for splitter to finish tween
            await UniTask.Delay(TimeSpan.FromSeconds(tweenTime));

            //scale split to default size
            _breakerSplitterDragItem.TweenScale(tweenTime, _wordBreakerDragAndDropSchemaConfigData.DefaultScale);

            //wait for scale to finish
            await UniTask.Delay(TimeSpan.FromSeconds(tweenTime));

            //break the tile.
            TriggerTileParticleEffect(targetScreenPos);

            //question tile is no longer visible. Important to refer to this when getting drag input
            _questionTile.GameObject.SetActive(false);
            // Breaks straight into the two answer texts at the target x, without consulting the
            // break zones.
            GetTilesFromPool(Data.CorrectAnswers[0], Data.CorrectAnswers[1], targetScreenPos.x);
        }

        /// <summary>
        /// roundSpecificSound decides whether the round label is passed to the audio service. A
        /// waiting sound is awaited to its end and not tracked. A non-waiting sound stops the
        /// previously tracked one and replaces _currentSound, and a null result throws.
        /// </summary>
        private async UniTask LoadAndPlayAudio(string addressableKey, 
            MixerGroupNames audioChannel, 
            bool waitForAudioToFinish,
            bool roundSpecificSound = true)
        {
            List<string> roundLabel = roundSpecificSound == true ? _roundLabels : null;

            if (waitForAudioToFinish == true)
            {
                await _templatesAudioService.PlayAudioUntilDone(addressableKey, roundLabel, audioChannel);
            }
            else
            {
                if(_currentSound != null)
                {
                    _currentSound.Stop();
                }

                var sound = await _templatesAudioService.PlayAudio(addressableKey, roundLabel, audioChannel);
                _currentSound = sound;
                if (_currentSound != null)
                {
                    _currentSound.AddSoundCompleteListener(OnSoundComplete);
                    _currentSound.AddSoundStoppedListener(OnSoundComplete);
                }
                else
                {
                    throw new Exception($"Failed to load addressable audio clip - <color=lime>{addressableKey}</color>.");
                }
            }
        }

        /// <summary>
        /// Registered for both completion and stopping, so the tracked sound is cleared either way.
        /// </summary>
        private void OnSoundComplete(SoundPlayInstance soundPlayInstance)
        {
            _currentSound = null;
        }


        /// <summary>
        /// async void, so callers cannot await it and it finishes in the background.
        /// </summary>
        private async void ReplayPromptVo()
        {
            var sound = await _templatesAudioService.PlayAudio(_runtimeDataService.RuntimeData.RoundData.PromptAudio, null, MixerGroupNames.VO);
            _promptVo = sound;
            if(_promptVo != null)
            {
                _promptVo.AddSoundCompleteListener(OnPromptSoundComplete);
                _promptVo.AddSoundStoppedListener(OnPromptSoundComplete);
            }
        }

        /// <summary>
        /// Cleared when the prompt finishes or is stopped, so IsCorrect only stops a prompt that is
        /// still tracked.
        /// </summary>
        private void OnPromptSoundComplete(SoundPlayInstance soundPlayInstance)
        {
            _promptVo = null;
        }
    }
}
