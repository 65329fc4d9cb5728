/*
 * Runs a drag-and-drop answer activity: a 3D blurt is dragged onto one of several letter tokens,
 * and each token sits over a seat in a shuttle prefab. OnInit registers the raycast drag schema,
 * the input-change callback and the block event, waits for audio to initialize, sizes the view,
 * then starts SetupDropZones and SetupDragItems. Those two setup methods are async void, so OnInit
 * can finish before they do. SetupDropZones fills four lists in the same choice order, and the
 * hover, correct-answer and seat-colouring code finds a seat through the matching index. IsCorrect
 * compares the filled zone's RefCarrier string with CorrectAnswer, and TriggerEvent runs the
 * feedback sequences, which can end by merging the blurt into a tile.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.EventsFramework;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TokensService;
using CYDAVIK.Reading.TokensService.Data;
using CYDAVIK.Reading.TokensService.Services;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Widgets.LetterSoundCorrespondence;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine;
using Zenject;


namespace CYDAVIK.WordLayouts.Widgets.LetterSoundCorrespondence
{
    public class LetterSoundCorrespondenceWorkspaceController : WorkspaceController<LetterSoundCorrespondenceWorkspaceData>
    {
        /// <summary>
        /// Texture offsets rather than colours: SetSeatMaterialColor writes them into
        /// mainTextureOffset. Pink marks seats at rest and blue marks the hovered or revealed seat.
        /// </summary>
        private UnityEngine.Vector2 _seatColorPink = new UnityEngine.Vector2(0.5f, 0.5f);
        private UnityEngine.Vector2 _seatColorBlue = new UnityEngine.Vector2(0, 1);

        [SerializeField] private LetterSoundCorrespondenceWorkspaceView _containerView;

        //Wrong answer feedback audio keys
        private const string Waf1VoName = "LetterSoundCorrespondence_WAF1_Global";
        /// <summary>
        /// Voice-over keys for the global part of wrong-answer feedback, passed to LoadAndPlayAudio
        /// by the matching WrongAnswerFeedback method.
        /// </summary>
        private const string Waf2VoName = "LetterSoundCorrespondence_WAF2_Global";
        private const string Waf3VoName = "LetterSoundCorrespondence_WAF3_Global";

        //Seats keys
        private const string ShuttleSeatsThree = "Shuttle_Seats_Three";
        /// <summary>
        /// Exactly 3 choices loads the three-seat prefab, and any other count loads the four-seat
        /// one.
        /// </summary>
        private const string ShuttleSeatsFour = "Shuttle_Seats_Four";
        /// <summary>
        /// Name of the child searched for under each seat. Its MeshRenderer is the part that gets
        /// recoloured.
        /// </summary>
        private const string ShuttleSeatsDropzone = "Shuttle_Dropzone";

        private IBaseTemplateObjectsProvider _baseTemplateObjectsProvider;
        private IDragAndDropService _dragAndDropService;
        private GameBlockEvent _gameBlockEvent;

        /// <summary>
        /// Filled in shuffled choice order by SetupDropZones, so index i in _dropZones,
        /// _dropZonesContainers, _tokens and _seats all refer to the same choice. The hover
        /// handlers and CorrectAnswerAnimation depend on this through IndexOf.
        /// </summary>
        private List<IDropZone> _dropZones;
        private List<IToken> _tokens;
        private List<GameObject> _dropZonesContainers;
        private List<GameObject> _seats;
        /// <summary>
        /// Shared by both setup methods, which can run at the same time, so each creates the list
        /// only when it is still null.
        /// </summary>
        private List<IManipulativeObject> _manipulativeObjects;

        private ITemplatesAudioService _templatesAudioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilities;
        private AddressableLoader _addressableLoader;
        private GameObjectFactory _gameObjectFactory;
        /// <summary>
        /// Written by IsCorrect, OnDragItemDragEnd and CorrectAnswerAnimation, and read by
        /// WiggleDropZone and MergeBlurtAndToken, so one of the writers has to run before either
        /// reader.
        /// </summary>
        private GameObject _activeDropZoneBaseObject;
        private GameObject _activeDragZoneBaseObject;
        private GameObject _seatsGameObject;
        /// <summary>
        /// Non-null only between drag begin and drag end; the hover handlers recolour seats only
        /// while it is set.
        /// </summary>
        private RefCarrier _currentDragItemReference;
        private IBlurtFactory _blurtFactory;
        private ITileFactory _tileFactory;
        private ITokensFactory _tokensFactory;
        private IManipulativeRegistrationService _manipulativeRegistrationService;
        private Blurt3d _blurt;
        /// <summary>
        /// Overwritten on each loop pass in SetupDropZones, so afterwards it holds only the last
        /// token's manipulative.
        /// </summary>
        private IManipulativeObject _manipulativeObject;
        /// <summary>
        /// The most recent sound started without waiting. It is stopped before the next such sound
        /// and cleared by OnSoundComplete.
        /// </summary>
        private SoundPlayInstance _currentSound;
        /// <summary>
        /// Replaced on each WiggleDropZone call and completed by WiggleDone when the tween ends.
        /// </summary>
        private UniTaskCompletionSource _thewiggle;

        /// <summary>
        /// Zenject method injection that only stores the services for later calls.
        /// </summary>
        [Inject]
        public void InjectDependencies(
            GameBlockEvent gameBlockEvent,
            IDragAndDropService dragAndDropService,
            IBaseTemplateObjectsProvider baseTemplateObjectsProvider,
            ITemplatesAudioService templateAudioService,
            ITileFactory tileFactory,
            IBlurtFactory blurtFactory,
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            ITokensFactory tokensFactory,
            AddressableLoader addressableLoader,
            GameObjectFactory gameObjectFactory,
            IManipulativeRegistrationService manipulativeRegistrationService
        )
        {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _baseTemplateObjectsProvider = baseTemplateObjectsProvider;
            _templatesAudioService = templateAudioService;
            _blurtFactory = blurtFactory;
            _tileFactory = tileFactory;
            _cameraUtilities = cameraUtilitiesProvider;
            _tokensFactory = tokensFactory;
            _addressableLoader = addressableLoader;
            _gameObjectFactory = gameObjectFactory;
            _manipulativeRegistrationService = manipulativeRegistrationService;
        }


        //The beginning of the workspace template first displayed
        protected override async UniTask OnInit()
        {
            // Adds a 3D raycaster for the activity layer, so pointer hits reach the blurt and
            // tokens, which are moved onto that layer during setup.
            _cameraUtilities.AddPhysicsRaycasterToCameraByLayer("Activity3DPerspective",
                PhysicsRaycasterType.Raycaster3D);
            // Root transform of the drag layer, used as the parent for the raycast drag schema.
            var target = _cameraUtilities.GetRootParentTransformForCameraLayer("Drag3DPerspective");

            // After this, every RaiseEvent on the block event toggles drag interactivity through
            // OnGameBlockEventTriggered.
            _gameBlockEvent.Register(OnGameBlockEventTriggered);

            var dragDropConfig = PlaceTheAnswerHelper.CreateDragDropSchemaConfigurationObject();
            // Dragged items start from where the pointer first touched instead of snapping to the
            // pointer.
            dragDropConfig.DragItemsFromInitialPointerPosition = true;

            _dragAndDropService.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(target,
                dragDropConfig);

            // Every drag or drop change is forwarded to the base class through OnViewInputChange.
            _dragAndDropService.RegisterInputChangedCallback(OnViewInputChange);

            await _templatesAudioService.Initialize();

            // SetupDropZones reads _containerView.DropZones by position, so the view needs at
            // least as many containers as there are choices.
            _containerView.Init(Data.Choices.Length);

            SetupDropZones();
            SetupDragItems();
        }

        /// <summary>
        /// Sets up the single draggable: the container's RefCarrier gets CorrectAnswer, and the
        /// blurt is created inside that container and moved onto the activity layer. The container,
        /// not the blurt, is registered as the drag item, while the blurt itself is registered as a
        /// clickable manipulative.
        /// </summary>
        private async void SetupDragItems()
        {
            var DragableObjectData = _containerView.BlurtContainer.GetComponent<RefCarrier>();
            DragableObjectData.StringValue = Data.CorrectAnswer;
            // blurt set up
            var blurtData = new BlurtData3D(BlurtType3d.BlurtType3dLayoutsNotTaxi)
            {
                PhonemeType = PhonemeSettings.GetPhonemeTypeFromText(Data.Phoneme.PhonemeText)
            };
            // The blurt's phoneme type comes from the data's phoneme text. Phoneme never returns
            // null, so missing JSON still gives a value to parse.
            var blurt3d = await _blurtFactory.CreateBlurt3d(_containerView.BlurtContainer.transform, blurtData);
            _blurt = blurt3d;
            _cameraUtilities.ConvertGameObjectToCameraLayer("Activity3DPerspective",
                _blurt.gameObject);
            DragableObjectData.SetRootDraggable(_blurt.gameObject);

            //token drag setup
            var dragItemData = new DragItemData()
            {
                DragDropColliderType = DragDropColliderType.Collider_3D
            };
            // Pushed slightly forward on local z inside its container.
            _blurt.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.03f);

            // A kinematic Rigidbody is not moved by physics, so the blurt stays where the drag
            // places it.
            _blurt.gameObject.AddComponent<Rigidbody>();
            _blurt.gameObject.GetComponent<Rigidbody>().isKinematic = true;
            // The drag item is the container, so dragItem.Transform in OnDragItemDragBegin is the
            // object that carries the RefCarrier.
            var dragItem =
                _dragAndDropService.RegisterDragItem<DefaultDragItem>(_containerView.BlurtContainer, "",
                    dragItemData);
            dragItem.RegisterOnDragBeginCallback(OnDragItemDragBegin);
            dragItem.RegisterOnDragEndCallback(OnDragItemDragEnd);

            _manipulativeObjects ??= new List<IManipulativeObject>();
            var manipulativeObject = _manipulativeRegistrationService.RegisterGameObjectAsManipulative(_blurt.gameObject);
            manipulativeObject.AddClickListener(OnDraggableBlurtClick);
            _manipulativeObjects.Add(manipulativeObject);
        }

        private void OnDraggableBlurtClick(GameObject obj)
        {
            // The returned task is not awaited, so the idle animation starts while the sound
            // plays.
            LoadAndPlayAudio(Data.BlurtSound, MixerGroupNames.VO, true);
            _blurt.PlayAnimation(BlurtAction.IdleOne, PhonemeType.Other);
        }


        /// <summary>
        /// Passing true to GetComponentsInChildren also reaches inactive descendants, so the whole
        /// hierarchy, including the root, gets the layer.
        /// </summary>
        public static void SetLayerRecursively(GameObject go, int layerNumber)
        {
            foreach (var trans in go.GetComponentsInChildren<Transform>(true))
            {
                trans.gameObject.layer = layerNumber;
            }
        }


        /// <summary>
        /// For each shuffled choice this creates a purple token in the matching view container and
        /// tags that container with the choice. It registers the container as a drop zone with
        /// hover callbacks and pairs it with a seat from the loaded shuttle prefab.
        /// </summary>
        private async void SetupDropZones()
        {
            _dropZones = new List<IDropZone>();
            _dropZonesContainers = new List<GameObject>();
            _seats = new List<GameObject>();
            _tokens = new List<IToken>();

            _manipulativeObjects ??= new List<IManipulativeObject>();

            // The parent object must have a WordLayoutsRoundView, because the seat prefab is
            // created under its HostTransform.
            var toyTransform = transform.parent.gameObject.GetComponent<WordLayoutsRoundView>().HostTransform;
            var key = Data.Choices.Length == 3 ? ShuttleSeatsThree : ShuttleSeatsFour;
            var asset = await _addressableLoader.LoadAssetAsync<GameObject>(key);
            _seatsGameObject = _gameObjectFactory.Create(asset, toyTransform);

            var counter = 0;

            // shuffledChoices points to the same array as Data.Choices, not to a copy.
            var shuffledChoices = Data.Choices;
            PlaceTheAnswerHelper.ShuffleArray(shuffledChoices);

            foreach (var choice in shuffledChoices)
            {
                // counter selects both the view container and, below, the seat, which keeps the
                // two in step.
                var dropZoneContainer = _containerView.DropZones[counter];

                var tokenData = new TokenData(choice)
                {
                    TokenMaterialColor = TokenMaterialColor.Purple
                };
                // The token is parented beside its container, under the container's parent, and
                // placed at that parent's origin.
                var token = await _tokensFactory.CreateToken(tokenData, dropZoneContainer.transform.parent);
                _tokens.Add(token);
                token.GameObject.transform.localPosition = Vector3.zero;

                _manipulativeObject =
                    _manipulativeRegistrationService.RegisterGameObjectAsManipulative(token.GameObject);
                _manipulativeObject.Interactable = true;
                _manipulativeObject.AddClickListener(OnClick);
                _manipulativeObjects.Add(_manipulativeObject);

                // IsCorrect and CorrectAnswerAnimation compare this string with CorrectAnswer.
                dropZoneContainer.GetComponent<RefCarrier>().StringValue = choice;

                _dropZonesContainers.Add(dropZoneContainer);
                _cameraUtilities.ConvertGameObjectToCameraLayer("Activity3DPerspective",
                    token.GameObject);
                // The container is both the drop zone and its drop transform, so GetDropTransform
                // returns the object that holds the RefCarrier.
                var dropZone =
                    _dragAndDropService.RegisterDropZone<DefaultDropZone>(dropZoneContainer, new DropZoneData(),
                        dropZoneContainer.transform);
                dropZone.RegisterOnPointerEnterCallback(OnHoverBegin);
                dropZone.RegisterOnPointerExitCallback(OnHoverEnd);
                _dropZones.Add(dropZone);

                // get the seats
                var currentSeat = _seatsGameObject.transform.GetChild(0).GetChild((counter + 1));

                var seatDropZone = currentSeat.transform.Find(ShuttleSeatsDropzone);
                // Every seat starts pink.
                SetSeatMaterialColor(seatDropZone.gameObject, _seatColorPink);
                _seats.Add(seatDropZone.gameObject);
                ++counter;
            }
        }

        private void OnClick(GameObject obj)
        {
            obj.GetComponent<Token>().PlayAnimation(TokenAnimationType.Tapped);
        }

        private void OnHoverEnd(IDropZone dropzone, PointerEventData pointereventdata)
        {
            if (_currentDragItemReference != null)
            {
                // Relies on matching indexes: the drop zone's position in _dropZones is its seat's
                // position in _seats.
                var seatDropZone = _seats[_dropZones.IndexOf(dropzone)];
                SetSeatMaterialColor(seatDropZone, _seatColorPink);
            }
        }

        private void OnHoverBegin(IDropZone dropzone, PointerEventData pointereventdata)
        {
            // All seats are reset to pink first, so only the hovered seat shows blue even if an
            // exit event was missed.
            if (_currentDragItemReference != null)
            {
                foreach (var seat in _seats)
                {
                    SetSeatMaterialColor(seat, _seatColorPink);
                }

                var seatDropZone = _seats[_dropZones.IndexOf(dropzone)];
                SetSeatMaterialColor(seatDropZone, _seatColorBlue);
            }
        }


        private void OnViewInputChange(IDragItem arg1, IDropZone arg2)
        {
            // The drag item and zone are ignored; only the fact that input changed is passed on.
            InvokeOnInputChange(null);
        }

        /// <summary>
        /// True as soon as any drop zone is full. With no drop zones it stays false.
        /// </summary>
        public override bool IsInputValid()
        {
            bool isValid = false;
            foreach (var dropZone in _dropZones)
            {
                if (dropZone.IsFull)
                {
                    isValid = true;
                    break;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Returns true for the first full zone whose drop transform carries CorrectAnswer. Each
        /// full zone checked overwrites _activeDropZoneBaseObject, so after a wrong answer it
        /// points to the last full zone, which WiggleDropZone then shakes.
        /// </summary>
        public override bool IsCorrect()
        {
            var isCorrect = false;
            foreach (var dropZone in _dropZones)
            {
                if (dropZone.IsFull)
                {
                    var dragItem = dropZone.GetDragItems()[0];
                    _activeDropZoneBaseObject = dropZone.GetDropTransform(dragItem).gameObject;
                    var carrier = _activeDropZoneBaseObject.GetComponent<RefCarrier>();
                    if (carrier.StringValue == Data.CorrectAnswer)
                    {
                        isCorrect = true;
                        break;
                    }
                }
            }

            return isCorrect;
        }

        public override async UniTask OnHighlightCorrectAnswer()
        {
            // Only blocks input here; the visible feedback comes from TriggerEvent.
            _gameBlockEvent.RaiseEvent(true);
        }

        private void OnDragItemDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _blurt.PlayAnimation(BlurtAction.FromIdleOneToReadyAction, PhonemeType.Other);
            _templatesAudioService.PlayAudio("SFXManipulativePickup");
            // While this is set, the hover callbacks recolour seats.
            _currentDragItemReference = dragItem.Transform.GetComponent<RefCarrier>();
        }

        private void OnDragItemDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _templatesAudioService.PlayAudio("SFXDrop");
            _blurt.PlayAnimation(BlurtAction.FromReadyToIdle, PhonemeType.Other);
            // Cleared before the drop check, so later hover events no longer change colours.
            _currentDragItemReference = null;
            if (dragItem.CurrentDropZone != null)
            {
                _activeDropZoneBaseObject = dragItem.CurrentDropZone.GetDropTransform(dragItem).gameObject;
            }
            else
            {
                // A drop outside every zone leaves no highlighted seat.
                foreach (var seat in _seats)
                {
                    SetSeatMaterialColor(seat, _seatColorPink);
                }
            }
        }

        /// <summary>
        /// Blocks input and starts the incorrect sound without waiting for it. It then plays the
        /// blurt's wrong animation, waits for the wiggle to finish, and only after that returns the
        /// item. Input stays blocked until OnReset raises the event with false.
        /// </summary>
        public override async UniTask OnHighlightWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await LoadAndPlayAudio("SFXIncorrectSubmit", MixerGroupNames.VO, false);
            _blurt.PlayAnimation(BlurtAction.FromReadyToIdleWrongFeedback, PhonemeType.Other);
            await WiggleDropZone();
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            _dragAndDropService.CancelActiveDrags();
        }

        public override UniTask OnReset()
        {
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            _dragAndDropService.CancelActiveDrags();
            // Unblocks input after the items go back.
            _gameBlockEvent.RaiseEvent(false);
            return UniTask.CompletedTask;
        }

        private void SetSeatMaterialColor(GameObject seat, UnityEngine.Vector2 seatColor)
        {
            // Writes the offset into each material on the seat's MeshRenderer.
            foreach (var mat in seat.GetComponent<MeshRenderer>().materials)
            {
                mat.mainTextureOffset = seatColor;
            }
        }


        protected override UniTask OnDeinit()
        {
            // The seat prefab is destroyed directly because it lives under the round view's host
            // transform, not under this controller.
            UnityEngine.Object.Destroy(_seatsGameObject);
            _dragAndDropService.UnregisterAllDragComponents();
            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
            RemoveClickListenersFromManipulativeObjects();
            return UniTask.CompletedTask;
        }

        private void RemoveClickListenersFromManipulativeObjects()
        {
            // Removes the OnClick listener from each stored manipulative.
            foreach (var manipulative in _manipulativeObjects)
            {
                manipulative.RemoveClickListener(OnClick);
            }
        }

        /// <summary>
        /// Shakes the active drop zone with a z-axis punch of 20 degrees for 0.75 s, with vibrato
        /// 15 and elasticity 0.55. It waits on a completion source that the tween's onComplete
        /// finishes, so _activeDropZoneBaseObject must be set before this is called.
        /// </summary>
        private async System.Threading.Tasks.Task<UniTaskCompletionSource> WiggleDropZone()
        {
            _thewiggle = new UniTaskCompletionSource();
            _activeDropZoneBaseObject.transform
                .DOPunchRotation(new Vector3(0f, 0f, 20f), 0.75f, 15, 0.55f)
                .onComplete = WiggleDone;
            await _thewiggle.Task;
            return _thewiggle;
        }

        private void WiggleDone()
        {
            _thewiggle.TrySetResult();
        }

        private void OnGameBlockEventTriggered(bool isBlocking)
        {
            // While blocked, the drag service stops accepting drags.
            _dragAndDropService.Interactable = !isBlocking;
        }

        public override async UniTask TriggerEvent(string eventName)
        {
            // Event names that match no case do nothing.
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

        private async UniTask CorrectAnswerFeedback()
        {
            await LoadAndPlayAudio("SFXCorrectSubmit", MixerGroupNames.VO, false);
            // The merge waits for the blurt's correct-feedback animation to finish.
            await _blurt.PlayAnimation(BlurtAction.FromReadyToCorrectFeedback, PhonemeType.Other);
            await MergeBlurtAndToken(_blurt);
        }

        /// <summary>
        /// Replaces the blurt and the correct token with a tile for CorrectAnswer. The tile is
        /// coloured like the blurt, given a mnemonic child when the phoneme maps to one, and
        /// animated from the active drop zone. The method finishes once the mnemonic chant has
        /// played to the end.
        /// </summary>
        private async System.Threading.Tasks.Task<UniTask> MergeBlurtAndToken(
            Blurt3d inputBlurt)
        {
            var tileData = new TileData(Data.CorrectAnswer);

            var tile = await _tileFactory.CreateTile(tileData, transform);
            //Matching the color of the tile being created to blurt that was used
            if (Enum.TryParse(inputBlurt.Color.ToString(), true,
                    out TileMaterialColor materialColor))
            {
                tile.Color = materialColor;
            }
            else
            {
                Debug.LogWarning("Could not find matching color from blurt to tile");
            }

            var subTileAddressable =
                PhonemeToMnemonicMapping.GetMnemonicsAddressableFromPhonemeType(_blurt.Phoneme);
            // Phonemes with no mnemonic mapping give an empty key, and then no mnemonic object is
            // added to the tile.
            if (!string.IsNullOrEmpty(subTileAddressable))
            {
                var subTileAssetMnemonic =
                    await _addressableLoader.LoadAssetAsync<GameObject>(subTileAddressable);

                // Create the object you will spawn in
                _gameObjectFactory.Create(subTileAssetMnemonic, tile.BackAttachPoint);
            }

            // Only the first token whose text equals CorrectAnswer is hidden.
            foreach (var token in _tokens)
            {
                if (token.Text == Data.CorrectAnswer)
                {
                    token.GameObject.SetActive(false);
                    break;
                }
            }

            _blurt.gameObject.SetActive(false);
            _cameraUtilities.ConvertGameObjectToCameraLayer("Activity3DPerspective",
                tile.GameObject);

            tile.GameObject.transform.localPosition = _activeDropZoneBaseObject.transform.position;
            await tile.PlayAnimation(TilesAnimationType.TileAnimZoomInMono);
            // The move is not awaited, so the tile travels for 1 s while the idle animation runs.
            tile.GameObject.transform.DOMove(new UnityEngine.Vector3(-0.015f, 0.13f, -0.41f), 1);
            await tile.PlayAnimation(TilesAnimationType.TileAnimIdleMonoMulti);

            await LoadAndPlayAudio(Data.MnemonicChant, MixerGroupNames.VO, true);

            return UniTask.CompletedTask;
        }

        private async UniTask WrongAnswerFeedbackOne()
        {
            // Global voice-over first, then the placed items go back.
            var audioAddressableKey = Waf1VoName;
            await LoadAndPlayAudio(audioAddressableKey, MixerGroupNames.VO, true);
            await ReturnWrongAnswers();
        }

        private async UniTask WrongAnswerFeedbackTwo()
        {
            var audioAddressableKey = Waf2VoName;
            var audioDatasetAddressableKey = Data.Waf2DatasetVo;
            // Items go back before both voice-overs, the global one and then the dataset one.
            await ReturnWrongAnswers();
            await LoadAndPlayAudio(audioAddressableKey, MixerGroupNames.VO, true);
            await LoadAndPlayAudio(audioDatasetAddressableKey, MixerGroupNames.VO, true);
        }


        private async UniTask WrongAnswerFeedbackThree()
        {
            // Five voice-overs play in order. After the items return, CorrectAnswerAnimation
            // reveals the answer.
            var audioAddressableKey = Waf3VoName;
            await LoadAndPlayAudio(audioAddressableKey, MixerGroupNames.VO, true);
            await LoadAndPlayAudio(Data.Waf3DatasetVo1, MixerGroupNames.VO, true);
            await LoadAndPlayAudio(Data.Waf3DatasetVo2, MixerGroupNames.VO, true);
            await LoadAndPlayAudio(Data.Waf3DatasetVo3, MixerGroupNames.VO, true);
            await LoadAndPlayAudio(Data.Waf3DatasetVo4, MixerGroupNames.VO, true);
            await ReturnWrongAnswers();
            await CorrectAnswerAnimation();
        }

        private async UniTask ReturnWrongAnswers()
        {
            // Clears any blue seat, returns the placed items, waits one second, then cancels any
            // drag still active.
            foreach (var seat in _seats)
            {
                SetSeatMaterialColor(seat, _seatColorPink);
            }

            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            await UniTask.Delay(TimeSpan.FromSeconds(1), false);
            _dragAndDropService.CancelActiveDrags();
            
        }

        /// <summary>
        /// When waitForAudioToFinish is true, this waits until playback ends. Otherwise it waits
        /// only for PlayAudio to return an instance, stops the previous such sound first, and
        /// tracks the new one.
        /// </summary>
        private async UniTask LoadAndPlayAudio(string addressableKey, MixerGroupNames audioChannel,
            bool waitForAudioToFinish)
        {
            if (waitForAudioToFinish)
            {
                await _templatesAudioService.PlayAudioUntilDone(addressableKey, new List<string>(), audioChannel);
            }
            else
            {
                //If we have another sound player we should stop that one
                _currentSound?.Stop();

                var currentSoundPlayInstance =
                    await _templatesAudioService.PlayAudio(addressableKey, new List<string>(), audioChannel);
                _currentSound = currentSoundPlayInstance;
                // A null instance is stored but gets no listeners, and the next non-waiting call
                // skips Stop through the null check.
                if (_currentSound != null)
                {
                    _currentSound.AddSoundCompleteListener(OnSoundComplete);
                    _currentSound.AddSoundStoppedListener(OnSoundComplete);
                }
            }
        }

        /// <summary>
        /// Finds the container tagged with CorrectAnswer, falling back to the first container. It
        /// glides the blurt there over 1 s, turns that seat blue, waits one second, then merges the
        /// blurt into a tile.
        /// </summary>
        private async UniTask CorrectAnswerAnimation()
        {
            var activeDropZoneBaseObject = _dropZonesContainers[0];
            foreach (var dropZoneContainer in _dropZonesContainers)
            {
                if (dropZoneContainer.GetComponent<RefCarrier>().StringValue == Data.CorrectAnswer)
                {
                    activeDropZoneBaseObject = dropZoneContainer;
                    break;
                }
            }

            _activeDropZoneBaseObject = activeDropZoneBaseObject;
            _blurt.gameObject.transform
                .DOMove(
                    new UnityEngine.Vector3(_activeDropZoneBaseObject.transform.position.x,
                        _activeDropZoneBaseObject.transform.position.y,
                        _activeDropZoneBaseObject.transform.position.z), 1);

            // The container's list index is also its seat index, because both lists were filled in
            // the same loop.
            var currentSeat = _seats[_dropZonesContainers.IndexOf(activeDropZoneBaseObject)];
            SetSeatMaterialColor(currentSeat, _seatColorBlue);
            await UniTask.Delay(1000);
            await MergeBlurtAndToken(_blurt);
        }

        private void OnSoundComplete(SoundPlayInstance soundPlayInstance)
        {
            // Completion and stop both clear the tracked sound, so a finished sound is never
            // stopped again.
            _currentSound = null;
        }

        public class WordLayoutsFailedToLoadAddressableAudioException : Exception
        {
            /// <summary>
            /// The key is formatted into a rich-text colour tag.
            /// </summary>
            private const string _message = "Failed to load addressable audio clip - <color=lime>{0}</color>.";

            public WordLayoutsFailedToLoadAddressableAudioException(string addressableKey) :
                base(string.Format(_message, addressableKey))
            {
            }
        }
    }
}
