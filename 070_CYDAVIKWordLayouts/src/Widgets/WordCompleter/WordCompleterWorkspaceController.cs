/*
 * Runs a word-completion exercise. One half of a target word is shown as a fixed tile, and the
 * learner drags one of several choice tiles into a drop zone for the missing half. OnInit reads
 * whether Data.Prefix is empty into isPrefix, and that flag picks the active drop zone, the anchor
 * holding the fixed tile, and which objects later audio, animation and merge steps touch.
 * _gameBlockEvent is raised true during setup and wrong-answer handling, and
 * OnGameBlockEventTriggered mirrors it into the drag service's Interactable flag. Input stays
 * blocked until PlayPrompt finishes or OnReset runs. TriggerEvent starts the correct or wrong
 * feedback sequences, which end by merging both halves into one whole-word tile.
 */
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.EventsFramework;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Helpers;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.WordCompleter;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CYDAVIK.AddressableLoadingFramework.Loaders;

namespace CYDAVIK.WordLayouts.Widgets.WordCompleter
{
    /// <summary>
    /// Workspace for a word-completion item, driven by WordCompleterWorkspaceData; the base class
    /// calls the init, validation, feedback and teardown overrides below.
    /// </summary>
    public class WordCompleterWorkspaceController : WorkspaceController<WordCompleterWorkspaceData>
    {
        /// <summary>
        /// Scale factor passed to every CreateTile call, so choice, fixed and merged tiles share
        /// one scale.
        /// </summary>
        [SerializeField] private float _tileSizeMultiplier = 50f;
        [SerializeField] private HorizontalLayoutGroup _horizontalLayoutGroup;

        /// <summary>
        /// Only one of these two zones is registered with the drag service, and that zone is the
        /// one chosen in OnInit.
        /// </summary>
        [SerializeField] private WCTileDropzone prefixDropZone;
        [SerializeField] private WCTileDropzone suffixDropZone;
        [SerializeField] private WCTileAnchor mergedTileAnchor;
        /// <summary>
        /// Slots for the choice tiles; slots beyond the number of choices are hidden, and choices
        /// beyond the slot count are never shown.
        /// </summary>
        [SerializeField] private List<WCTileAnchor> _availableTileAnchors;
        [SerializeField] private WCTileAnchor prefixTileAnchor;
        [SerializeField] private WCTileAnchor suffixTileAnchor;

        [SerializeField] private Image prefixDropzoneImage;
        [SerializeField] private Image suffxiDropzoneImage;

        [SerializeField] private GameObject mergeFX;


        private readonly string SFXCorrect = "SFXCorrectSubmit";
        private readonly string SFXIncorrect = "SFXIncorrectSubmit";

        private IBaseTemplateObjectsProvider _baseTemplateObjectsProvider;
        private Mastery.DragAndDrop.Code.DragAndDropService.IDragAndDropService _dragAndDropService;
        private GameBlockEvent _gameBlockEvent;

        /// <summary>
        /// The zone the learner fills. It is the prefix zone when Data.Prefix is empty, otherwise
        /// the suffix zone.
        /// </summary>
        private WCTileDropzone _dropZone;
        private WCTileDropzone _disabledDropZone;
        private ITemplatesAudioService _audioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilities;
        private SoundPlayInstance _currentSound;
        private SoundConfig _draggableObjectTouchedSound;

        private AddressableLoader _contentLoaderService;
        private RefCarrier _dropzoneRefCarrier;
        private GameObject _activeDropZoneBaseObject;
        private RefCarrier _currentDragItemReference;
        private Color _originalDropZoneColor;
        private Color _originalDragItemColor;
        private const string LayerName = "Activity2DOrthographic";
        private string _nonInteractive;

        private Vector3 DefaultTileSize = new Vector3(50, 50, 50);
        private WCTileAnchor previousTile;
        private bool isPrefix;

        Color _blueHighlight;

        /// <summary>
        /// Picked once in OnInit into _roundTileColor, so every tile created for this item uses the
        /// same colour.
        /// </summary>
        private readonly ExhaustiveRandomColorPicker _colorPicker = new ExhaustiveRandomColorPicker();
        private TileMaterialColor _roundTileColor;

        private ITileFactory _tileFactory;

        /// <summary>
        /// Zenject calls this before OnInit; all services used later are stored here.
        /// </summary>
        [Zenject.Inject]
        public void InjectDependencies(
            Zenject.DiContainer container,
            [UnityEngine.Scripting.Preserve] GameBlockEvent gameBlockEvent,
            Mastery.DragAndDrop.Code.DragAndDropService.IDragAndDropService dragAndDropService,
            [UnityEngine.Scripting.Preserve] IBaseTemplateObjectsProvider baseTemplateObjectsProvider,
            ITemplatesAudioService audioService,
            ITileFactory tileFactory,
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider)
        {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _baseTemplateObjectsProvider = baseTemplateObjectsProvider;
            _audioService = audioService;
            _tileFactory = tileFactory;
            _cameraUtilities = cameraUtilitiesProvider;
        }

        private void PlayPickupDropSound()
        {
            if (_draggableObjectTouchedSound != null)
            {
            }
        }

        /// <summary>
        /// Blocks input, registers drag handling and raycasting, then decides which half the
        /// learner supplies. Example: Prefix "" and Suffix "ing" sets isPrefix true, so the prefix
        /// zone takes drops and the suffix anchor shows "ing".
        /// </summary>
        protected override async UniTask OnInit()
        {
            Transform rootParentTransform = _cameraUtilities.GetRootParentTransformForCameraLayer("Drag2DOrthographic");
            _gameBlockEvent.Register(OnGameBlockEventTriggered);
            _dragAndDropService.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(rootParentTransform,
                            PlaceTheAnswerHelper.CreateDragDropSchemaConfigurationObject());
            _dragAndDropService.RegisterInputChangedCallback(OnViewInputChange);

            _gameBlockEvent.RaiseEvent(true);
            _cameraUtilities.AddPhysicsRaycasterToCameraByLayer(LayerName, PhysicsRaycasterType.Raycaster2D);
            // isPrefix true means the learner supplies the prefix, not that a prefix is present.
            isPrefix = string.IsNullOrEmpty(Data.Prefix);
            _dropZone = isPrefix == true ? prefixDropZone : suffixDropZone;
            _disabledDropZone = isPrefix == false ? prefixDropZone : suffixDropZone;
            // These activations must happen before SetupNonInteractiveTile, which picks its anchor
            // by activeInHierarchy.
            prefixTileAnchor.gameObject.SetActive(!isPrefix);
            suffixTileAnchor.gameObject.SetActive(isPrefix);
            prefixDropzoneImage.enabled = isPrefix;
            suffxiDropzoneImage.enabled = !isPrefix;
            mergeFX.SetActive(false);
            await _audioService.Initialize();

            // Resolved before any tile is created, because every CreateTile call passes this
            // colour.
            _roundTileColor = _colorPicker.ResolveRandomColor(TileMaterialColor.Random);

            ColorUtility.TryParseHtmlString("#CDFFFF", out _blueHighlight);

            // SetupNonInteractiveTile and SetupDragItems are async void and are not awaited, so
            // OnInit can return before their tiles are built.
            SetupDropZones();
            SetupNonInteractiveTile();
            SetupDragItems();
        }

        /// <summary>
        /// Shuffles a copy of the choices and builds one draggable tile per slot in shuffled order,
        /// registering each with the drag service using its text as the key.
        /// </summary>
        private async void SetupDragItems()
        {
            var scrambleanswers = Data.Choices.ToArray();
            PlaceTheAnswerHelper.ShuffleArray<Choice>(scrambleanswers);
            var answer = "";



            // Slot i takes shuffled choice i while choices remain; later slots are deactivated.
            for (var i = 0; i < _availableTileAnchors.Count; i++)
            {
                if (i < scrambleanswers.Length)
                {
                    answer = scrambleanswers[i].Value;
                    // Maps text length to tile width in steps of 50: "un" (2) gives Size100, and
                    // any length of 9 or more, or 0, falls to Size450.
                    TileSize size = answer.Length switch
                    {
                        1 => TileSize.Size50,
                        2 => TileSize.Size100,
                        3 => TileSize.Size150,
                        4 => TileSize.Size200,
                        5 => TileSize.Size250,
                        6 => TileSize.Size300,
                        7 => TileSize.Size350,
                        8 => TileSize.Size400,
                        9 => TileSize.Size450,
                        _ => TileSize.Size450
                    };
                    TileTextData textData = new TileTextData(answer, scrambleanswers[i].Sound, scrambleanswers[i].Phoneme);
                    // Tile audio on click is turned off right after creation and only turned back
                    // on by ChangePlayAudioOnClick once the prompt has played.
                    await _availableTileAnchors[i].CreateTile(textData, size, true, _tileSizeMultiplier, _roundTileColor);
                    _availableTileAnchors[i].gameObject.SetActive(true);
                    _availableTileAnchors[i].SetPlayAudioOnClick(false);
                    // The drag component is looked up with GetComponent right after registration,
                    // so registration is expected to add DefaultDragItem to the slot's object.
                    _dragAndDropService.RegisterDragItem<DefaultDragItem>(
                    _availableTileAnchors[i].gameObject,
                    answer
                    );
                    _availableTileAnchors[i].gameObject.GetComponent<DefaultDragItem>().RegisterOnDragBeginCallback(OnDragItemDragBegin);
                    _availableTileAnchors[i].gameObject.GetComponent<DefaultDragItem>().RegisterOnDragEndCallback(OnDragItemDragEnd);
                }
                else _availableTileAnchors[i].gameObject.SetActive(false);
            }

            // Forces the horizontal row to lay out now, so hidden slots and new tile widths are
            // taken into account in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_horizontalLayoutGroup.transform as RectTransform);
        }

        /// <summary>
        /// Toggles click-to-hear on every choice slot and both fixed anchors at once; feedback
        /// sequences turn it off at their start and back on at their end.
        /// </summary>
        private void ChangePlayAudioOnClick(bool playAudio)
        {
            foreach (var tileAnchor in _availableTileAnchors)
            {
                tileAnchor.SetPlayAudioOnClick(playAudio);
            }
            prefixTileAnchor.SetPlayAudioOnClick(playAudio);
            suffixTileAnchor.SetPlayAudioOnClick(playAudio);
        }

        /// <summary>
        /// Waits one second, plays the word-meaning prompt on the VO group and waits for it, then
        /// lifts the input block and enables click audio. The token only cancels the wait for the
        /// prompt, not the initial delay.
        /// </summary>
        public async UniTask PlayPrompt(CancellationToken cancellationToken = default)
        {
            await UniTask.Delay(1000, false, PlayerLoopTiming.Update, default(CancellationToken));
            var sound = await _audioService.PlayAudio(Data.WordMeaningPrompt, null, MixerGroupNames.VO).ConfigureAwait(true);
            await _audioService.WaitUntilAudioIsDone(sound, cancellationToken);
            _gameBlockEvent.RaiseEvent(false);
            ChangePlayAudioOnClick(true);
        }
        /// <summary>
        /// Fills the visible fixed anchor with the half the learner does not supply, using the
        /// whole word's audio and phoneme type rather than audio for that half.
        /// </summary>
        private async void SetupNonInteractiveTile()
        {
            string answer = isPrefix ? Data.Suffix : Data.Prefix;
            TileSize size = answer.Length switch
            {
                1 => TileSize.Size50,
                2 => TileSize.Size100,
                3 => TileSize.Size150,
                4 => TileSize.Size200,
                5 => TileSize.Size250,
                6 => TileSize.Size300,
                7 => TileSize.Size350,
                8 => TileSize.Size400,
                9 => TileSize.Size450,
                _ => TileSize.Size450
            };

            TileTextData textData = new TileTextData(answer, Data.WordAudio, Data.WordPhoneme.PhonemeType);

            // Relies on OnInit having activated exactly one of the two anchors; if neither is
            // active in the hierarchy, the suffix anchor is used.
            WCTileAnchor tileAnchor = prefixTileAnchor.gameObject.activeInHierarchy == true ? prefixTileAnchor : suffixTileAnchor;
            await tileAnchor.CreateTile(textData, size, true, _tileSizeMultiplier, _roundTileColor);
            tileAnchor.SetPlayAudioOnClick(false);
            LayoutRebuilder.ForceRebuildLayoutImmediate(tileAnchor.transform.parent as RectTransform);
        }

        /// <summary>
        /// Builds the whole-word tile with Data.Word and the completed-word audio, sized by the
        /// same length table; awaited by MergeAnswerTiles before the halves are destroyed.
        /// </summary>
        private async UniTask SetupMergedTile()
        {
            string answer = Data.Word;
            TileSize size = answer.Length switch
            {
                1 => TileSize.Size50,
                2 => TileSize.Size100,
                3 => TileSize.Size150,
                4 => TileSize.Size200,
                5 => TileSize.Size250,
                6 => TileSize.Size300,
                7 => TileSize.Size350,
                8 => TileSize.Size400,
                9 => TileSize.Size450,
                _ => TileSize.Size450
            };

            TileTextData textData = new TileTextData(answer, Data.CompletedWordAudio);
            WCTileAnchor tileAnchor = mergedTileAnchor;
            await tileAnchor.CreateTile(textData, size, true, _tileSizeMultiplier, _roundTileColor);
            LayoutRebuilder.ForceRebuildLayoutImmediate(tileAnchor.transform.parent as RectTransform);
        }

        /// <summary>
        /// Only the active zone gets DropZoneData, so tiles cannot be dropped on the other zone.
        /// </summary>
        private void SetupDropZones()
        {
            _dragAndDropService.RegisterDropZone<WCTileDropzone>(
                    _dropZone.gameObject,
                    new DropZoneData()
            );
        }

        /// <summary>
        /// Runs on each drag input change: tells the base class the answer may have changed, then
        /// relays out the zone's parent so the dropped tile fits.
        /// </summary>
        private void OnViewInputChange(IDragItem arg1, Mastery.DragAndDrop.Code.DropZone.IDropZone arg2)
        {
            InvokeOnInputChange();
            UpdateDropzoneLayout();
        }

        private void UpdateDropzoneLayout()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_dropZone.transform.parent as RectTransform);
        }

        /// <summary>
        /// Input counts as ready as soon as the active zone holds a tile.
        /// </summary>
        public override bool IsInputValid()
        {
            return _dropZone.IsFull;
        }

        /// <summary>
        /// Correct only when the zone is full and the dropped tile's text exactly matches
        /// Data.CorrectAnswer; an empty or null tile text counts as wrong.
        /// </summary>
        public override bool IsCorrect()
        {
            bool isCorrectAnswer = false;

            if (_dropZone.IsFull)
            {
                string currentTileText = _dropZone.TileAnchor.InstancedTile.Text;

                if (!string.IsNullOrEmpty(currentTileText))
                {
                    isCorrectAnswer = currentTileText == Data.CorrectAnswer;
                }
            }

            return isCorrectAnswer;
        }

        public override UniTask OnHighlightCorrectAnswer()
        {
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Maps feedback event names to sequences; any other name finishes at once with no effect.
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
                default:
                    break;
            }
        }

        /// <summary>
        /// With waitForAudioToFinish the clip plays to the end through the service. Otherwise any
        /// sound this class is still tracking is stopped, the new one is tracked in _currentSound
        /// and cleared when it completes or is stopped, and a null result throws.
        /// </summary>
        private async UniTask LoadAndPlayAudio(string addressableKey, MixerGroupNames audioChannel, bool waitForAudioToFinish)
        {
            if (waitForAudioToFinish)
            {
                await _audioService.PlayAudioUntilDone(addressableKey, new List<string>(), audioChannel);
            }
            else
            {
                // Stopping first keeps at most one untracked-wait sound from this method playing
                // at a time.
                if (_currentSound != null)
                {
                    _currentSound.Stop();
                }
                var sound = await _audioService.PlayAudio(addressableKey, new List<string>(), audioChannel);
                _currentSound = sound;
                if (_currentSound != null)
                {
                    _currentSound.AddSoundCompleteListener(OnSoundComplete);
                    _currentSound.AddSoundStoppedListener(OnSoundComplete);
                }
                else
                {
                    // Raised when the audio service returns no play instance for the key.
                    throw new WordLayoutsFailedToLoadAddressableAudioException(addressableKey);
                }
            }
        }

        /// <summary>
        /// Plays each key on the VO group one after another, waiting for each to finish before
        /// starting the next.
        /// </summary>
        private async UniTask PlayListOfAudios(List<string> addressableKeys)
        {
            foreach (string key in addressableKeys)
            {
                await _audioService.PlayAudioUntilDone(key, new List<string>(), group: MixerGroupNames.VO, multiPlayHandlingType: MultiPlayHandlingType.PlayMultiple);
            }
        }

        /// <summary>
        /// Carries the failing addressable key in its message, wrapped in a lime colour tag for
        /// Unity's rich-text console.
        /// </summary>
        public class WordLayoutsFailedToLoadAddressableAudioException : System.Exception
        {
            private const string _message = "Failed to load addressable audio clip - <color=lime>{0}</color>.";

            public WordLayoutsFailedToLoadAddressableAudioException(string addressableKey)
                : base(string.Format(_message, addressableKey))
            {
            }
        }

        /// <summary>
        /// Registered for both complete and stopped events, so _currentSound is cleared however the
        /// sound ends.
        /// </summary>
        private void OnSoundComplete(SoundPlayInstance soundPlayInstance)
        {
            _currentSound = null;
        }

        /// <summary>
        /// On pickup the tile plays its grab animation, both zone images turn light blue to show
        /// where to drop, and the pickup sound plays.
        /// </summary>
        private void OnDragItemDragBegin(IDragItem dragItem, PointerEventData _)
        {
            dragItem.Transform.gameObject.GetComponent<WCTileAnchor>().InstancedTile.PlayAnimation(TilesAnimationType.GrabFromDragger);
            prefixDropzoneImage.color = _blueHighlight;
            suffxiDropzoneImage.color = _blueHighlight;
            _audioService.PlayAudio("SFXManipulativePickup");
        }


        /// <summary>
        /// Reverses the pickup highlight: both zone images go back to white, and the tile plays its
        /// release animation and the drop sound.
        /// </summary>
        private void OnDragItemDragEnd(IDragItem dragItem, PointerEventData _)
        {
            dragItem.Transform.gameObject.GetComponent<WCTileAnchor>().InstancedTile.PlayAnimation(TilesAnimationType.RelaseThereEffect);
            prefixDropzoneImage.color = Color.white;
            suffxiDropzoneImage.color = Color.white;
            _audioService.PlayAudio("SFXDrop");
        }

        /// <summary>
        /// Blocks input, remembers the tile currently in the zone, and cancels any drag in progress
        /// so nothing moves while wrong-answer feedback plays.
        /// </summary>
        public override async UniTask OnHighlightWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            previousTile = _dropZone.TileAnchor;
            _dragAndDropService.CancelActiveDrags();
        }

        /// <summary>
        /// Only lifts the input block; tiles are not moved back here.
        /// </summary>
        public override UniTask OnReset()
        {
            _gameBlockEvent.RaiseEvent(false);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Removes drag registrations, the block handler and the raycasters added in OnInit for the
        /// same layer name.
        /// </summary>
        protected override UniTask OnDeinit()
        {
            _dragAndDropService.UnregisterAllDragComponents();
            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
            _cameraUtilities.RemoveAllPhysicsRaycastersFromCameraByLayer(LayerName);
            return UniTask.CompletedTask;
        }

        private UniTaskCompletionSource _thewiggle;
        /// <summary>
        /// Punches the active zone object 20 degrees around z for 0.75 s, with 15 vibrations and
        /// 0.55 elasticity, and completes when the tween's onComplete fires WiggleDone.
        /// </summary>
        private async System.Threading.Tasks.Task<UniTaskCompletionSource> WiggleDropZone()
        {
            _thewiggle = new UniTaskCompletionSource();
            var tween = _activeDropZoneBaseObject.transform.DOPunchRotation(new Vector3(0, 0, 20), 0.75f, 15, 0.55f);
            tween.onComplete = WiggleDone;
            await _thewiggle.Task;
            return _thewiggle;
        }

        private void WiggleDone()
        {
            _thewiggle.TrySetResult();
        }

        /// <summary>
        /// Keeps drag interactivity the inverse of the block flag: raising true disables dragging,
        /// and raising false enables it.
        /// </summary>
        void OnGameBlockEventTriggered(bool isBlocking)
        {
            _dragAndDropService.Interactable = !isBlocking;
        }

        /// <summary>
        /// Plays both halves in reading order, then the correct sound without waiting, merges the
        /// tiles, plays the whole word, a global clip, a celebration animation, and finally the
        /// feedback clip of the choice whose value equals the correct answer.
        /// </summary>
        private async UniTask CorrectAnswerFeedback()
        {
            ChangePlayAudioOnClick(false);
            await PlayCurrentTiles();

            await UniTask.Delay(1000, false, PlayerLoopTiming.Update, default(CancellationToken));

            // Not awaited, so the merge starts while the correct sound is still playing.
            LoadAndPlayAudio(SFXCorrect, MixerGroupNames.VO, false);

            await MergeAnswerTiles();
            await UniTask.Delay(1500, false, PlayerLoopTiming.Update, default(CancellationToken));
            await mergedTileAnchor.PlayAudioClip();
            await LoadAndPlayAudio("WC_CAF_Global", MixerGroupNames.VO, true);

            _audioService.PlayAudio("SFXTileYay");
            mergedTileAnchor.InstancedTile.PlayAnimation(TilesAnimationType.Yay);
            await UniTask.Delay(1000, false, PlayerLoopTiming.Update, default(CancellationToken));
            // The first choice whose Value equals CorrectAnswer supplies the feedback key.
            await LoadAndPlayAudio(Data.Choices.FirstOrDefault(a => a.Value == Data.CorrectAnswer).Feedback, MixerGroupNames.VO, true);
            ChangePlayAudioOnClick(true);
        }

        /// <summary>
        /// Shows the merge effect, builds the whole-word tile, then destroys the fixed half's
        /// anchor and the tile sitting in the active zone.
        /// </summary>
        private async UniTask MergeAnswerTiles()
        {
            mergeFX.SetActive(true);
            await SetupMergedTile();
            // When isPrefix is false the learner filled the suffix, so the fixed prefix anchor is
            // the one removed, and the reverse when it is true.
            Destroy(isPrefix == false ? prefixTileAnchor.gameObject : suffixTileAnchor.gameObject);
            Destroy(isPrefix == true ? prefixDropZone.TileAnchor.gameObject : suffixDropZone.TileAnchor.gameObject);
        }
        /// <summary>
        /// First wrong attempt: reads both halves, shakes them, plays the incorrect sound and a
        /// global clip, returns the dropped tile to its slot, then replays the prompt, which also
        /// lifts the input block.
        /// </summary>
        private async UniTask WrongAnswerFeedbackOne()
        {
            ChangePlayAudioOnClick(false);
            await PlayCurrentTiles();
            await UniTask.Delay(1500, false, PlayerLoopTiming.Update, default(CancellationToken));
            AnimateWrongAnswerCurrentTiles();
            await LoadAndPlayAudio(SFXIncorrect, MixerGroupNames.VO, false);
            await UniTask.Delay(500, false, PlayerLoopTiming.Update, default(CancellationToken));
            await LoadAndPlayAudio("WC_WAF1_Global", MixerGroupNames.VO, true);

            await UniTask.Delay(500, false, PlayerLoopTiming.Update, default(CancellationToken));

            // Sends the dropped tile back to its slot before the prompt replays, so the learner
            // can try again.
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            await UniTask.Delay(1500, false, PlayerLoopTiming.Update, default(CancellationToken));

            await PlayPrompt();

            ChangePlayAudioOnClick(true);
        }
        /// <summary>
        /// Second wrong attempt: after the same incorrect cues and return of the tile, it places
        /// the correct tile in the zone, reads and merges the word, and plays the Data.WAFB2 clip.
        /// </summary>
        private async UniTask WrongAnswerFeedbackTwo()
        {
            ChangePlayAudioOnClick(false);
            await PlayCurrentTiles();
            await UniTask.Delay(1500, false, PlayerLoopTiming.Update, default(CancellationToken));
            AnimateWrongAnswerCurrentTiles();
            await LoadAndPlayAudio(SFXIncorrect, MixerGroupNames.VO, false);
            await UniTask.Delay(500, false, PlayerLoopTiming.Update, default(CancellationToken));
            await LoadAndPlayAudio("WC_WAF2_Global", MixerGroupNames.VO, true);
            await UniTask.Delay(1000, false, PlayerLoopTiming.Update, default(CancellationToken));
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            await UniTask.Delay(2000, false, PlayerLoopTiming.Update, default(CancellationToken));
            // Moves the correct choice into the zone, so the later PlayCurrentTiles and
            // MergeAnswerTiles act on the right tile.
            await ShowCorrectAnswer();
            await UniTask.Delay(250, false, PlayerLoopTiming.Update, default(CancellationToken));
            await PlayCurrentTiles();
            await MergeAnswerTiles();
            await mergedTileAnchor.PlayAudioClip();

            _audioService.PlayAudio("SFXTileYay");
            mergedTileAnchor.InstancedTile.PlayAnimation(TilesAnimationType.Yay);
            await UniTask.Delay(1000, false, PlayerLoopTiming.Update, default(CancellationToken));
            await LoadAndPlayAudio(Data.WAFB2, MixerGroupNames.VO, true);
            ChangePlayAudioOnClick(true);
        }

        /// <summary>
        /// After the end of the frame, moves the first active slot whose tile text equals the
        /// correct answer into the zone; if no slot matches, nothing moves.
        /// </summary>
        public override async UniTask ShowCorrectAnswer()
        {
            ChangePlayAudioOnClick(false);
            await UniTask.WaitForEndOfFrame();
            for (int i = 0; i < _availableTileAnchors.Count; i++)
            {
                // Inactive slots are skipped, so a hidden slot holding a matching text cannot be
                // picked.
                if (_availableTileAnchors[i].gameObject.activeInHierarchy && _availableTileAnchors[i].InstancedTile.Text == Data.CorrectAnswer)
                {
                    _dropZone.MoveToDropzone(_availableTileAnchors[i].GetComponent<DefaultDragItem>());
                    LayoutRebuilder.ForceRebuildLayoutImmediate(_dropZone.transform.parent as RectTransform);
                    break;
                }
            }
        }
        /// <summary>
        /// Plays the prefix half, then the suffix half, taking each from the zone or the fixed
        /// anchor according to isPrefix. For example, with isPrefix true the dropped prefix plays,
        /// then the fixed suffix.
        /// </summary>
        private async UniTask PlayCurrentTiles()
        {
            if (isPrefix == true)
            {
                await prefixDropZone.TileAnchor.PlayAudioClip();
            }
            else
            {
                await prefixTileAnchor.PlayAudioClip();
            }

            if (isPrefix == true)
            {
                await suffixTileAnchor.PlayAudioClip();
            }
            else
            {
                await suffixDropZone.TileAnchor.PlayAudioClip();
            }
        }

        /// <summary>
        /// Plays the disappointed sound once and the wrong-answer animation on both halves,
        /// choosing the zone tile or fixed anchor for each half the same way PlayCurrentTiles does.
        /// </summary>
        private void AnimateWrongAnswerCurrentTiles()
        {
            _audioService.PlayAudio("SFXTileDisappointed");
            if (isPrefix == true)
            {
                prefixDropZone.TileAnchor.InstancedTile.PlayAnimation(TilesAnimationType.WrongAnswerOne);
            }
            else
            {
                prefixTileAnchor.InstancedTile.PlayAnimation(TilesAnimationType.WrongAnswerOne);
            }

            if (isPrefix == true)
            {
                suffixTileAnchor.InstancedTile.PlayAnimation(TilesAnimationType.WrongAnswerOne);
            }
            else
            {
                suffixDropZone.TileAnchor.InstancedTile.PlayAnimation(TilesAnimationType.WrongAnswerOne);
            }
        }

        /// <summary>
        /// Removes the input-changed callback, which OnDeinit does not remove, and the block
        /// handler.
        /// </summary>
        private void OnDestroy()
        {
            _dragAndDropService.UnregisterInputChangedCallback(OnViewInputChange);
            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
        }
    }
}
