/*
 * Runs a word-family sorting activity in which tiles built from the workspace data are dragged one
 * at a time into two or more labelled columns of a loaded 3D layout. OnInit fixes the setup order:
 * SetupToy finds the layout and the per-column objects by resolver name, SetupDropzones turns each
 * column into a drop zone, and SetupDraggables builds and shuffles the tiles. Persistent tiles are
 * then pre-placed and the first movable tile is shown. The drag-and-drop service reports each
 * placement through OnViewInputChange, which updates per-zone tracking and brings in the next
 * tile. Checking, highlighting and the three wrong-answer feedback levels all read the shared
 * _dropzones and _draggables lists, and mostly act only on active zones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.AnimatedCharacters.Directors;
using CYDAVIK.AnimatedCharacters.Resolvers;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Services;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using DG.Tweening;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using CYDAVIK.WordLayouts.Widgets.Sorting.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingWordFamiliesWorkspaceController : WorkspaceController<SortingWorkspaceData>,
        ISortingWorkspace
    {
        /// <summary>
        /// Filled by SetupDropzones in column order and set to null in OnDeinit; ShowNextDraggable
        /// treats null as not set up and returns false.
        /// </summary>
        protected List<SortingDropzone> _dropzones;

        /// <summary>
        /// Resolver names for the point a newly shown tile starts its slide from and for the
        /// transform that every tile is parented to.
        /// </summary>
        protected const string _tileAttachStartPos = "TileAttachStart";
        protected const string _tileAttachEndPos = "TileAttach";
        
        /// <summary>
        /// Layout resolver names; SetupToy loads the first when the data has exactly two drop zones
        /// and the second for any other count.
        /// </summary>
        protected const string _layout2 = "Screens_Layout_2";
        protected const string _layout3 = "Screens_Layout_3";
        
        /// <summary>
        /// Per-column resolver name formats filled with a one-based index, so column index 0
        /// resolves "Column1", "Column1_Back_Panel", "Column1_Highlight" and
        /// "Column1_Attach_Position".
        /// </summary>
        protected const string _columnFormat = "Column{0}";
        protected const string _labelBackPanelFormat = "Column{0}_Back_Panel";
        protected const string _labelHighlightFormat = "Column{0}_Highlight";
        protected const string _labelAttachPointFormat = "Column{0}_Attach_Position";
        
        /// <summary>
        /// Seconds the slide from the start point to the attach parent takes in ShowNextDraggable.
        /// </summary>
        protected const float _showNextDuration = .5f;
        
        protected GameBlockEvent _gameBlockEvent;
        protected IDragAndDropService _dragAndDropService;
        protected AddressableLoader _addressableLoader;
        protected ManipulativeRegistrationService _manipulativeRegistrationService;
        protected ITemplatesAudioService _audioService;
        protected IBlurtFactory _blurtFactory;
        protected ITileFactory _tileFactory;
        protected ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        protected IRuntimeDataService _runtimeDataService;
        protected AnimatedCharactersService _animatedCharactersService;
        protected DiContainer _container;

        /// <summary>
        /// Shuffled once by SetupDraggables; that list order decides which unplaced tile
        /// ShowNextDraggable presents next.
        /// </summary>
        protected List<SortingDraggable> _draggables = new List<SortingDraggable>();
        /// <summary>
        /// Click targets registered only for blurt-type draggables; OnGameBlockEventTriggered
        /// switches them together with the drag service.
        /// </summary>
        protected List<IManipulativeObject> _manipulatives = new List<IManipulativeObject>();
        /// <summary>
        /// Items each drop zone has reported through OnViewInputChange; a second report of the same
        /// item for the same zone is read as the item leaving it. Cleared on reset.
        /// </summary>
        protected Dictionary<IDropZone, List<IDragItem>> _trackDropzoneItems = new Dictionary<IDropZone, List<IDragItem>>();

        /// <summary>
        /// The tile currently on offer; ShowNextDraggable compares against it so the same tile is
        /// not slid in twice.
        /// </summary>
        protected SortingDraggable _currentDraggable;

        /// <summary>
        /// Layout objects loaded in SetupToy and destroyed in OnDeinit.
        /// </summary>
        protected List<UnityEngine.Object> _destroyAtEnd = new List<UnityEngine.Object>();
        protected ICharacterDirector _layoutDirector;
        protected Transform _tileAttachStart;
        protected Transform _tileAttachParent;
        /// <summary>
        /// These four lists are filled per column in SetupToy and read by the same index in
        /// SetupDropzones, so every column needs all four of its objects for the entries to line
        /// up.
        /// </summary>
        protected List<Transform> _dropzoneParents;
        protected List<Transform> _dropzoneLabelAttachPoints;
        protected List<GameObject> _highlights;
        protected List<GameObject> _backPanels;

        /// <summary>
        /// Zenject method injection that only stores the services; the container is kept so
        /// components added at runtime can be injected later.
        /// </summary>
        [Inject]
        public void InjectDependencies(GameBlockEvent gameBlockEvent,
            IDragAndDropService dragAndDropService,
            ManipulativeRegistrationService manipulativeRegistrationService,
            AddressableLoader contentLoaderService,
            ITemplatesAudioService audioService, ITileFactory tileFactory,
            IBlurtFactory blurtFactory, ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            IRuntimeDataService runtimeDataService, AnimatedCharactersService animatedCharactersService,
            DiContainer container)
        {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _manipulativeRegistrationService = manipulativeRegistrationService;
            _addressableLoader = contentLoaderService;
            _audioService = audioService;
            _blurtFactory = blurtFactory;
            _tileFactory = tileFactory;
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _runtimeDataService = runtimeDataService;
            _animatedCharactersService = animatedCharactersService;
            _container = container;
        }

        protected override async UniTask OnInit()
        {
            // Subscribed before setup so that the RaiseEvent calls made later drive
            // OnGameBlockEventTriggered.
            _gameBlockEvent.Register(OnGameBlockEventTriggered);

            // Tiles move between these two camera layers, so each gets a 3D physics raycaster for
            // pointer events to reach their colliders.
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Drag3DPerspective", PhysicsRaycasterType.Raycaster3D);
            _cameraUtilitiesProvider.AddPhysicsRaycasterToCameraByLayer("Activity3DPerspective", PhysicsRaycasterType.Raycaster3D);
            Transform dragDropLayerRoot = _cameraUtilitiesProvider.GetRootParentTransformForCameraLayer("Drag3DPerspective");

            _dragAndDropService.RegisterDragAndDropSchema<SortingDragAndDropSchema>(dragDropLayerRoot,
                new SortingRaycastSchemaConfiguration());

            _dragAndDropService.RegisterInputChangedCallback(OnViewInputChange);
            _dragAndDropService.RegisterDragItemReturnedToOrigin(DragItemReturnHome);
            
            // SetupToy must run first: it fills the column lists that SetupDropzones indexes and
            // the attach parent that SetupDraggables parents every tile to.
            await SetupToy();
            
            await SetupDropzones();
            await SetupDraggables();
            
            // Input is blocked here; OnReset raises false to lift the block.
            _gameBlockEvent.RaiseEvent(true);
            
            // Persistent tiles are put into their zones before ShowNextDraggable picks the first
            // movable tile.
            PlacePersistDraggables();
            ShowNextDraggable();
        }
        
        protected virtual async UniTask SetupToy()
        {
            // Exactly two zones loads "Screens_Layout_2"; three, or any other count including
            // zero, loads "Screens_Layout_3".
            if (Data.Dropzones.Length == 2)
            {
                ICharacterResolver layoutResolver = _animatedCharactersService.GetCharacterResolver(_layout2);
                if (layoutResolver != null)
                {
                    await layoutResolver.LoadAsset();
                    _layoutDirector = layoutResolver.Character;
                    // The cast assumes the resolved character is a BaseCharacterDirector; its
                    // object is queued so OnDeinit destroys it.
                    _destroyAtEnd.Add(((BaseCharacterDirector)layoutResolver.Character).gameObject);
                }
            }
            else
            {
                ICharacterResolver layoutResolver = _animatedCharactersService.GetCharacterResolver(_layout3);
                if (layoutResolver != null)
                {
                    await layoutResolver.LoadAsset();
                    _layoutDirector = layoutResolver.Character;
                    _destroyAtEnd.Add(((BaseCharacterDirector)layoutResolver.Character).gameObject);
                }
            }

            // The as-cast leaves resolver null when the name is unknown or the resolver is not a
            // BaseCharacterResolver, and the transform then stays unset.
            BaseCharacterResolver resolver = _animatedCharactersService.GetCharacterResolver(_tileAttachStartPos) as BaseCharacterResolver;
            if (resolver != null)
            {
                _tileAttachStart = resolver.transform;
            }
            
            resolver = _animatedCharactersService.GetCharacterResolver(_tileAttachEndPos) as BaseCharacterResolver;
            if (resolver != null)
            {
                _tileAttachParent = resolver.transform;
            }
            
            _dropzoneParents = new List<Transform>();
            _dropzoneLabelAttachPoints = new List<Transform>();
            _highlights = new List<GameObject>();
            _backPanels = new List<GameObject>();

            // One pass per data drop zone; a column whose resolver is missing simply adds nothing
            // to the matching list.
            for (int i = 0; i < Data.Dropzones.Length; i++)
            {
                resolver = _animatedCharactersService.GetCharacterResolver(string.Format(_columnFormat, i + 1)) as BaseCharacterResolver;
                if (resolver != null)
                {
                    _dropzoneParents.Add(resolver.transform);
                }
                
                resolver = _animatedCharactersService.GetCharacterResolver(string.Format(_labelAttachPointFormat, i + 1)) as BaseCharacterResolver;
                if (resolver != null)
                {
                    _dropzoneLabelAttachPoints.Add(resolver.transform);
                }

                resolver = _animatedCharactersService.GetCharacterResolver(string.Format(_labelHighlightFormat, i + 1)) as BaseCharacterResolver;
                if (resolver != null)
                {
                    _highlights.Add(resolver.gameObject);
                }

                resolver = _animatedCharactersService.GetCharacterResolver(string.Format(_labelBackPanelFormat, i + 1)) as BaseCharacterResolver;
                if (resolver != null)
                {
                    _backPanels.Add(resolver.gameObject);
                }
            }
        }

        public override bool IsInputValid()
        {
            // Valid only once every draggable reports IsPlaced; an empty draggable list also
            // counts as valid.
            List<SortingDraggable> unPlaced = _draggables.FindAll((draggable) => !(draggable.IsPlaced));

            return unPlaced == null || unPlaced.Count == 0;
        }

        public override bool IsCorrect()
        {
            // Inactive zones are skipped, so with no active zones the answer counts as correct.
            foreach (SortingDropzone dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf && !dropzone.IsCorrect())
                {
                    return false;
                }
            }

            return true;
        }

        public override UniTask OnReset()
        {
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            _dragAndDropService.CancelActiveDrags();
            _gameBlockEvent.RaiseEvent(false);
            _trackDropzoneItems.Clear();
            // Cleared so ShowNextDraggable cannot match the old tile and return early; the first
            // unplaced tile slides in again from the start point.
            _currentDraggable = null;
            
            ShowNextDraggable();

            return UniTask.CompletedTask;
        }

        protected override async UniTask OnDeinit()
        {
            // Each zone is deinitialised before the list is dropped, then the raycasters and drag
            // registrations made in OnInit are removed.
            foreach (SortingDropzone dropzone in _dropzones)
            {
                dropzone.Deinit();
            }

            _dropzones = null;
            _cameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer("Drag3DPerspective");
            _cameraUtilitiesProvider.RemoveAllPhysicsRaycastersFromCameraByLayer("Activity3DPerspective");
            _dragAndDropService.UnregisterAllDragComponents();

            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
            
            // Destroys the layout objects loaded in SetupToy.
            foreach (object toDestroy in _destroyAtEnd)
            {
                UnityEngine.Object.Destroy((UnityEngine.Object)toDestroy);
            }
            // Unity carries out Destroy at the end of the frame, so waiting here lets the removal
            // finish before deinit completes.
            await UniTask.WaitForEndOfFrame();
        }

        public override async UniTask OnHighlightCorrectAnswer()
        {
            // Borders light on every zone but the correct highlight only on active ones; after two
            // seconds only the borders are cleared.
            foreach (SortingDropzone dropzone in _dropzones)
            {
                dropzone.BorderHighlight(true);

                if (dropzone.gameObject.activeSelf)
                {
                    dropzone.CorrectHighlight(true);
                }
            }
            
            await UniTask.Delay(2000);
            
            foreach (SortingDropzone dropzone in _dropzones)
            {
                dropzone.BorderHighlight(false);
            }
        }

        /// <summary>
        /// Variant used by wrong-answer feedback: sets the correct highlight on active zones to the
        /// given flag and waits two seconds without clearing anything.
        /// </summary>
        protected async UniTask OnHighlightCorrectAnswer(bool allCorrect)
        {
            foreach (SortingDropzone dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf)
                {
                    dropzone.CorrectHighlight(allCorrect);
                }
            }

            await UniTask.Delay(2000);
        }

        public override async UniTask OnHighlightWrongAnswer()
        {
            foreach (SortingDropzone dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf)
                {
                    dropzone.WrongHighlight();
                }
            }
            
            await UniTask.Delay(2000);
        }

        /// <summary>
        /// Moves every non-persistent tile into the first zone whose tags it matches and hides it;
        /// a tile matching no zone stays where it is. DragItemReturnHome calls this once retries
        /// reach three.
        /// </summary>
        public override async UniTask ShowCorrectAnswer()
        {
            UniTask.WaitForEndOfFrame();
            
            foreach (SortingDraggable draggable in _draggables)
            {
                if (!draggable.IsPersist)
                {
                    foreach (SortingDropzone dropzone in _dropzones)
                    {
                        if (dropzone.CheckCorrectTags(draggable.Tags))
                        {
                            dropzone.AddDraggable(draggable);
                            draggable.Hide();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event names not listed fall through and the call completes at once.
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

        protected virtual async UniTask CorrectAnswerFeedback()
        {
            await _audioService.PlayAudioUntilDone("Sorting_CAF_Global",null,MixerGroupNames.VO);
        }
        
        /// <summary>
        /// First wrong-answer level: returns the tiles and, when at least one active zone held a
        /// correct answer, adds a partial-correct highlight and voice line before the closing
        /// prompt.
        /// </summary>
        protected virtual async UniTask WrongAnswerFeedbackOne()
        {
            await _audioService.PlayAudioUntilDone("Sorting_WAFB_NiceTry",null,MixerGroupNames.VO);

            // Checked before the return call below, while the placed tiles are still in the zones.
            bool anyCorrect = false;
            foreach (SortingDropzone dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf && dropzone.HasCorrectAnswer())
                {
                    anyCorrect = true;
                    break;
                }
            }
            
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            if (anyCorrect)
            {
                await UniTask.Delay(1000);
                // Not awaited, so the partial-correct line starts while this call's two-second
                // wait is still running.
                OnHighlightCorrectAnswer(false);
                await _audioService.PlayAudioUntilDone("Sorting_WAFB1_PartialCorrect",null,MixerGroupNames.VO);
            }
            
            await UniTask.Delay(1000);
            await _audioService.PlayAudioUntilDone("Sorting_WAFB1_Continue",null,MixerGroupNames.VO);
        }
        
        /// <summary>
        /// Second level: after returning the tiles, each active zone in turn reveals its label
        /// (hidden since SetupDropzones) and plays the prompt, its own label audio and the optional
        /// second prompt, all loaded with the round's addressable label.
        /// </summary>
        protected virtual async UniTask WrongAnswerFeedbackTwo()
        {
            await _audioService.PlayAudioUntilDone("Sorting_WAFB_NiceTry",null,MixerGroupNames.VO);
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();

            foreach (SortingDropzone dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf)
                {
                    await UniTask.Delay(1000);
                    
                    await _audioService.PlayAudioUntilDone(Data.WAFB2_Audio, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel },MixerGroupNames.VO);
                    dropzone.ShowLabel();
                    dropzone.LabelHighlight();
                    
                    await _audioService.PlayAudioUntilDone(dropzone.AudioAddressableKey,
                        new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel }, MixerGroupNames.VO);
                    // The B clip is optional; a null or empty key skips it.
                    if (!string.IsNullOrEmpty(Data.WAFB2_Audio_B))
                    {
                        await _audioService.PlayAudioUntilDone(Data.WAFB2_Audio_B, 
                            new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel },MixerGroupNames.VO);
                    }
                    
                    await UniTask.Delay(1000);
                    
                    dropzone.LabelHighlight(false);
                }
            }
        }
        
        /// <summary>
        /// Third level: names each active zone like the second level, but without calling
        /// ShowLabel, then calls Organize and awaits PlayAttached with 500 before moving to the
        /// next zone.
        /// </summary>
        protected virtual async UniTask WrongAnswerFeedbackThree()
        {
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            
            await _audioService.PlayAudioUntilDone("Sorting_WAFB3_HereAreCorrectAnswers",null,MixerGroupNames.VO);
            foreach (SortingDropzone dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf)
                {
                    await UniTask.Delay(1000);
                    
                    await _audioService.PlayAudioUntilDone(Data.WAFB3_Audio, new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel },MixerGroupNames.VO);
                    dropzone.LabelHighlight();
                    
                    await _audioService.PlayAudioUntilDone(dropzone.AudioAddressableKey,
                        new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel },MixerGroupNames.VO);
                    if (!string.IsNullOrEmpty(Data.WAFB3_Audio_B))
                    {
                        await _audioService.PlayAudioUntilDone(Data.WAFB3_Audio_B, 
                            new List<string> { _runtimeDataService.RuntimeData.AddressableRoundLabel },MixerGroupNames.VO);
                    }
                    
                    await UniTask.Delay(500);
                    
                    dropzone.LabelHighlight(false);
                    dropzone.Organize();
                    await dropzone.PlayAttached(500);
                }
            }
        }

        protected virtual async UniTask SetupDropzones()
        {
            // Resets the factory's random blurt list before the zones build their labels.
            _blurtFactory.ResetRandomlyExhaustiveBlurtList();
            _dropzones = new List<SortingDropzone>();

            // Loops over the columns actually found, which is at most Data.Dropzones.Length, so
            // Data.Dropzones[i] stays in range.
            for (int i = 0; i < _dropzoneParents.Count; i++)
            {
                // A component added at runtime is not injected by Zenject on its own, so the
                // container injects it before Setup runs.
                SortingDropzone dropzone = _dropzoneParents[i].gameObject.AddComponent<SortingDropzone>();
                _container.Inject(dropzone);

                await dropzone.Setup(Data.Dropzones[i], SortingDropzoneType.Blurt, _dropzoneLabelAttachPoints[i], _dropzoneParents[i],
                    _highlights[i], _backPanels[i], true);
                
                _dragAndDropService.RegisterDropZone<SortingDropzone>(dropzone.gameObject, new DropZoneData(), dropzone.transform);
                // Labels start hidden; WrongAnswerFeedbackTwo reveals them.
                dropzone.ShowLabel(false);
                _dropzones.Add(dropzone);
            }
        }

        protected virtual async UniTask SetupDraggables()
        {
            // Resets the tile colour list so the tiles of this round draw colours from a fresh
            // list.
            _tileFactory.ResetRandomlyExhaustiveColorList();
            
            foreach (SortingDraggableData data in Data.Draggables)
            {
                // Every tile is built as a Tile type under the attach parent and starts hidden;
                // ShowNextDraggable reveals them one by one.
                var draggable = await CreateDraggableView(data, SortingDraggableType.Tile, _tileAttachParent);
                _draggables.Add(draggable);
                draggable.SetAudioService(_audioService, _runtimeDataService);
                draggable.Hide();
            }

            // Shuffles by sorting on a fresh random Guid per tile, so each setup presents the
            // tiles in a new order.
            _draggables = _draggables.OrderBy(drag => Guid.NewGuid()).ToList();
        }

        protected async UniTask<SortingDraggable> CreateDraggableView(SortingDraggableData data, SortingDraggableType type, Transform originalParent)
        {
            // The container carries the SortingDraggable component; the blurt or tile visual is
            // created as its child, sitting at the parent's origin.
            GameObject DraggableContainer = new GameObject("Draggable", typeof(SortingDraggable));
            DraggableContainer.transform.SetParent(originalParent);
            DraggableContainer.transform.localPosition = Vector3.zero;
            
            var draggable = DraggableContainer.GetComponent<SortingDraggable>();

            switch (type)
            {
                case SortingDraggableType.Blurt:
                    await _blurtFactory.CreateBlurt3d(DraggableContainer.transform, new BlurtData3D(BlurtType3d.BlurtTypeA)
                    {
                        PhonemeType = data.Phoneme.PhonemeType
                    });
                    
                    // A blurt is a click target rather than a tile: it is registered as a
                    // manipulative that starts non-interactable and plays its label on click.
                    IManipulativeObject manipulativeObject = _manipulativeRegistrationService.RegisterGameObjectAsManipulative(draggable.gameObject);
                    await UniTask.WaitForEndOfFrame();
                    manipulativeObject.Interactable = false;
                    manipulativeObject.AddClickListener(OnDraggableBlurtClick);
                    _manipulatives.Add(manipulativeObject);
                    break;
                case SortingDraggableType.Tile:
                    // A tile shows the data's label text and takes its phoneme type from the data.
                    TileData tileData = new TileData(data.Label)
                    {
                        PhonemeType = data.Phoneme.PhonemeType,
                    };

                    await _tileFactory.CreateLargeFontTile(tileData, DraggableContainer.transform);
                    break;
            }

            draggable.Setup(data, type);
            
            // Persistent tiles are never registered as drag items and sit on the activity layer,
            // so they cannot be picked up; movable ones start on the drag layer with a 3D
            // collider.
            if (!data.IsPersist)
            {
                _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Drag3DPerspective", DraggableContainer);
                IDragItem di = _dragAndDropService.RegisterDragItem<SortingDraggable>(DraggableContainer, "",
                    new DragItemData()
                    {
                        DragDropColliderType = DragDropColliderType.Collider_3D
                    });
                // Drag end and a forced reset share one handler, so both take the tile off the
                // drag layer and clear the zone borders.
                di.RegisterOnDragBeginCallback(OnDragItemDragBegin);
                di.RegisterOnDragEndCallback(OnDragItemDragEnd);
                ((SortingDraggable)di).RegisterOnForceResetCallback(OnDragItemDragEnd);
            }
            else
            {
                _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", DraggableContainer);
            }
            
            return draggable;
        }

        protected void PlacePersistDraggables()
        {
            // Each persistent tile is shown and added to the first zone whose tags match; a tile
            // matching no zone is shown but stays unplaced.
            foreach (SortingDraggable draggable in _draggables)
            {
                if (draggable.IsPersist)
                {
                    draggable.Hide(false);
                    foreach (SortingDropzone dropzone in _dropzones)
                    {
                        if (dropzone.CheckCorrectTags(draggable.Tags))
                        {
                            dropzone.AddDraggable(draggable);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Presents the first unplaced tile and hides the rest. With unplaced [A, B, C] and A
        /// current, it returns true and changes nothing; once A is placed, B becomes current,
        /// slides in and C is hidden. Returns false before setup or when no tile is left.
        /// </summary>
        protected bool ShowNextDraggable(bool dragFromDropzone = false)
        {
            if (_dropzones == null)
                return false;
            
            // hide all but the first unplaced item
            List<SortingDraggable> unPlaced = _draggables.FindAll((draggable) => !(draggable.IsPlaced));

            if (unPlaced == null || unPlaced.Count == 0)
            {
                return false;
            }

            // The tile on offer is still the first unplaced one, so nothing is moved or hidden.
            if (_currentDraggable == unPlaced[0])
            {
                return true;
            }
            
            _currentDraggable = unPlaced[0];

            // A tile that has just come back out of a zone is not slid in from the start point.
            if (!dragFromDropzone)
            {
                // The tile travels on the activity layer and is moved to the drag layer when the
                // tween completes; local zero is the attach parent's origin, since every tile is
                // parented there.
                _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", _currentDraggable.gameObject);
                _currentDraggable.transform.position = _tileAttachStart.position;
                _currentDraggable.Hide(false);
                _currentDraggable.transform.DOLocalMove(Vector3.zero, _showNextDuration).OnComplete(() =>
                {
                    _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Drag3DPerspective", _currentDraggable.gameObject);
                });
            }
            
            // hide others
            for (int i = 1; i < unPlaced.Count; i++)
            {
                // Starts at index 1 because index 0 is the tile just presented.
                unPlaced[i].Hide();
            }

            return true;
        }
        
        public virtual void OnGameBlockEventTriggered(bool isBlocking) 
        { 
            // Blocking turns off both dragging and the blurt click targets; releasing turns both
            // back on.
            _dragAndDropService.Interactable = !isBlocking;
        
            foreach (IManipulativeObject manipulativeObject in _manipulatives)
            {
                manipulativeObject.Interactable = !isBlocking;
            }
        }

        /// <summary>
        /// Toggles the item's membership for the zone: the first report for a zone adds it, a
        /// repeat report removes it and marks it as returning. For example, tile A dropped on zone
        /// 1 is added, and a later report of A for zone 1 removes it.
        /// </summary>
        protected void OnViewInputChange(IDragItem arg1, IDropZone arg2)
        {
            bool isReturning = false;
            
            if (_trackDropzoneItems.ContainsKey(arg2))
            {
                if (_trackDropzoneItems[arg2].Contains(arg1))
                {
                    isReturning = true;
                    _trackDropzoneItems[arg2].Remove(arg1);
                }
                else
                {
                    _trackDropzoneItems[arg2].Add(arg1);
                }
            }
            else
            {
                _trackDropzoneItems.Add(arg2, new List<IDragItem> { arg1 });
            }

            // Notifies listeners of the input change before the next tile is chosen.
            InvokeOnInputChange(null);
            // A returning tile is passed on so ShowNextDraggable skips the slide-in.
            ShowNextDraggable(isReturning);
        }

        /// <summary>
        /// Objects without a SortingDraggable component are ignored.
        /// </summary>
        protected void OnDraggableBlurtClick(GameObject clickedObject)
        {
            SortingDraggable draggable = clickedObject.GetComponent<SortingDraggable>();
            if (draggable != null)
            {
                draggable.TapAnimation();
                draggable.PlayLabelSound();
            }
        }
        
        protected void DragItemReturnHome(IDragItem dragItem)
        {
            // The returned tile goes back on the drag layer so it can be picked up again.
            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Drag3DPerspective", ((SortingDraggable)dragItem).gameObject);
            ShowNextDraggable();

            // From the third retry on, every tile sent home triggers ShowCorrectAnswer, which is
            // not awaited.
            if (_runtimeDataService.RuntimeData.RetryCount >= 3)
            {
                ShowCorrectAnswer();
            }
        }
        
        /// <summary>
        /// While a tile is dragged it sits on the drag layer and every zone, active or not, shows
        /// its border.
        /// </summary>
        protected void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Drag3DPerspective", ((SortingDraggable)dragItem).gameObject);
            
            foreach (SortingDropzone dropzone in _dropzones)
            {
                dropzone.BorderHighlight(true);
            }
        }

        /// <summary>
        /// Also registered as the force-reset callback, so a reset tile lands on the activity layer
        /// with the zone borders cleared.
        /// </summary>
        protected void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", ((SortingDraggable)dragItem).gameObject);
            
            foreach (SortingDropzone dropzone in _dropzones)
            {
                dropzone.BorderHighlight(false);
            }
        }
        
        /// <summary>
        /// Plays each active zone's label in order, pausing after each one, including the last;
        /// with three active zones and the default 1000 ms this adds three seconds of pauses. The
        /// token cancels both the sounds and the pauses.
        /// </summary>
        public async UniTask PlayDropzoneLabels(int pauseDurationBetweenDropzones = 1000, CancellationToken cancellationToken = default)
        {
            foreach (var dropzone in _dropzones)
            {
                if(dropzone != null && dropzone.gameObject.activeSelf)
                {
                    await dropzone.PlayLabelSound(cancellationToken);
                    await UniTask.Delay(pauseDurationBetweenDropzones, cancellationToken: cancellationToken);
                }
            }
        }
    }
}
