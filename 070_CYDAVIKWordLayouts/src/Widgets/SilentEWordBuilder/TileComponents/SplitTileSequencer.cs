/*
 * Manages a row of tile drop zones where the player arranges phoneme tiles into a word, including
 * a three-zone silent-e group that forms around a silent-e tile. Initialize must run before
 * anything else: it subscribes to drag service and drop zone events, registers each zone, picks
 * one color for the round, then shuffles the responses onto tile anchors and keeps any surplus
 * anchors in a reserve queue. Drag and drop events funnel into Refresh, which pushes empty zones
 * to the end of the sibling order, rebuilds the layout and rebuilds ResponseSequence from that
 * order. The current silent-e group is shared state that most methods check, and Refresh is
 * switched off while a group is being built. Public methods drive feedback: forcing the correct
 * answer, returning all tiles, replaying wrong answers, voice-over highlighting and merging a
 * correct answer into one tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.MasteryUtilities.TransformExtensions;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Helpers;
using CYDAVIK.TemplatesCommon;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using CYDAVIK.WordLayouts.TileComponents.DropZones;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.SilentEWordBuilder.TileComponents
{
    public sealed class SplitTileSequencer : MonoBehaviour
    {
        /// <summary>
        /// Anchors beyond the number of responses, filled by PopulateTiles and null until then;
        /// ReturnReserveAnchor puts anchors back, and a silent-e group is only built while at least
        /// one is queued.
        /// </summary>
        public Queue<ITileAnchor> ReservedAnchors { get; private set; }
        [SerializeField] private List<PhonemeTileAnchor> _availableTileAnchors;
        [SerializeField] private GameObject _mergeEffect;
        
        /// <summary>
        /// Order in this list drives ReturnAll and the empty-zone count, while answer order comes
        /// from the sibling order of this transform's children.
        /// </summary>
        [SerializeField] private List<TileDropzone> _dropZones = new List<TileDropzone>(10);
        [SerializeField] private float _tileSizeMultiplier = 25f;
        [SerializeField] private float _tileTweenDuration = 1f;

        /// <summary>
        /// Replaced by a new list on every refresh rather than cleared, so a listener holding the
        /// previous list keeps that snapshot.
        /// </summary>
        public List<ITileAnchor> ResponseSequence { get; private set; } = new();
        /// <summary>
        /// Starts with an empty handler, so invoking it never needs a null check.
        /// </summary>
        public event Action<List<ITileAnchor>> TileSequencerRefreshed = _ => { };
        private readonly ExhaustiveRandomColorPicker _colorPicker = new();
        /// <summary>
        /// False only while a silent-e group is being created, so drops and removals raised during
        /// that build do not reorder siblings halfway through.
        /// </summary>
        private bool _allowLayoutRefresh = true;
        /// <summary>
        /// False from a zone's DragItemAdded until its tween completes; IsReadyToCheckAnswer
        /// reports it, so an answer can wait until a dropped tile has settled.
        /// </summary>
        private bool _isDragComplete = true;

        private SilentEGroup _silentEGroup;
        private IDragAndDropService _dragAndDropService;
        private TileMaterialColor _roundColorTile;
        private GameBlockEvent _gameBlockEvent;
        private ITemplatesAudioService _templatesAudioService;
        /// <summary>
        /// The empty zone that was slid into a hovered full zone's slot; only one can be pending,
        /// and it is cleared when it receives an item or the drag returns to its origin.
        /// </summary>
        private TileDropzone _pendingEmptyZone;

        /// <summary>
        /// True only while a group exists and contains the tile's transform; with no group every
        /// tile reports false.
        /// </summary>
        public bool IsTileSilentE(ITileAnchor tile)
        {
            if (_silentEGroup == null)
            {
                return false;
            }

            return _silentEGroup.IsTileInGroup(tile.GameObject.transform);
        }
        
        public bool IsReadyToCheckAnswer => _isDragComplete;

        [Inject]
        private void InjectDependencies(GameBlockEvent gameBlockEvent, ITemplatesAudioService templatesAudioService)
        {
            _gameBlockEvent = gameBlockEvent;
            _templatesAudioService = templatesAudioService;
        }

        public async UniTask Initialize(IDragAndDropService dragAndDropService, List<TileTextData> availableResponses)
        {
            _dragAndDropService = dragAndDropService;
            _dragAndDropService.RegisterInputChangedCallback(OnDragInputChanged);
            _dragAndDropService.RegisterDragItemReturnedToOrigin(OnDragItemReturnedToOrigin);
            for (var i = 0; i < _dropZones.Count; i++)
            {
                var dropZone = _dropZones[i];
                if (dropZone == null)
                {
                    continue;
                }

                dropZone.RegisterOnPointerEnterCallback(OnDropzonePointerEnter);
                dropZone.DragItemOverlap += OnDropzoneDragItemOverlap;
                dropZone.DragItemRemoved += OnDragItemRemoved;
                dropZone.SilentETileSet += OnSilentETileSet;
                dropZone.DragItemAdded += OnDropzoneDragItemAdded;
                dropZone.DragItemTweenCompleted += OnDropzoneDragItemTweenCompleted;
                _dragAndDropService.RegisterDropZone<TileDropzone>(dropZone.gameObject, new DropZoneData());
            }

            // One color for the whole round; ActivateCorrectAnswerMerge reuses it for the merged
            // tile.
            _roundColorTile = _colorPicker.ResolveRandomColor(TileMaterialColor.Random);

            // Tiles are created only after every zone is registered with the drag service.
            await PopulateTiles(availableResponses);
        }

        private void OnDragItemRemoved(TileDropzone obj)
        {
            Refresh();
        }

        /// <summary>
        /// Unsubscribing keeps later drops into that zone from touching the pending state after the
        /// slide is over.
        /// </summary>
        private void ClearEmptyZone()
        {
            if (_pendingEmptyZone == null)
            {
                return;
            }

            _pendingEmptyZone.DragItemAdded -= OnSlideDragItemSet;
            _pendingEmptyZone = null;
        }

        private void OnDropzoneDragItemAdded(IDropZone dropzone)
        {
            _isDragComplete = false;
        }

        private void OnDropzoneDragItemTweenCompleted()
        {
            _isDragComplete = true;
        }

        private void OnDragInputChanged(IDragItem dragItem, IDropZone dropZone)
        {
            Refresh();
        }

        /// <summary>
        /// A cancelled drag leaves the slid zone unused; clearing it lets the next hover slide
        /// again, and Refresh moves the empty zone back to the end.
        /// </summary>
        private void OnDragItemReturnedToOrigin(IDragItem dragItem)
        {
            ClearEmptyZone();
            Refresh();
        }

        /// <summary>
        /// Any assembled group is dismantled first, with its dismantled event unsubscribed so
        /// OnGroupDismantledEvent does not also run. A new group then needs a reserve anchor and
        /// three empty zones: with five zones and three tiles placed only two are empty, so a
        /// warning is logged and no group is built.
        /// </summary>
        private async void OnSilentETileSet(TileDropzone dropzone, ITileAnchor tileAnchor)
        {
            if (_silentEGroup != null && _silentEGroup.Assembled)
            {
                _silentEGroup.GroupDismantledEvent -= OnGroupDismantledEvent;
                await _silentEGroup.DismantleGroup();
                _silentEGroup?.Dispose();
                _silentEGroup = null;
            }

            if (ReservedAnchors.Count <= 0)
            {
                Debug.LogWarning("Missing Reserved Anchors");
                return;
            }

            if (!DropZonesAvailable(3))
            {
                Debug.LogWarning("Missing Available DropZones");
                return;
            }

            _allowLayoutRefresh = false;
            // Disposes a group that exists but was never assembled, so at most one group is alive.
            _silentEGroup?.Dispose();
            _silentEGroup = null;
            _silentEGroup = new SilentEGroup(this, _mergeEffect, dropzone, tileAnchor, _tileSizeMultiplier, _gameBlockEvent, _templatesAudioService);
            _silentEGroup.GroupDismantledEvent += OnGroupDismantledEvent;
            await _silentEGroup.CreateGroup();
            _allowLayoutRefresh = true;
            Refresh();
        }

        /// <summary>
        /// Raised by the group itself; the explicit dismantle paths unsubscribe before dismantling,
        /// so this handler runs only for a dismantle they did not start.
        /// </summary>
        private void OnGroupDismantledEvent()
        {
            _silentEGroup.GroupDismantledEvent -= OnGroupDismantledEvent;
            _silentEGroup?.Dispose();
            _silentEGroup = null;
            Refresh();
        }

        /// <summary>
        /// For each target text, takes the first active anchor whose text matches ignoring case and
        /// that is not already in ResponseSequence, and the first empty zone in sibling order. A
        /// step with no tile or no empty zone is skipped with a warning, and the loop goes on.
        /// </summary>
        public async UniTask ForceCorrectAnswer(List<TileTextData> correctSequence)
        {
            if (correctSequence == null || correctSequence.Count <= 0)
            {
                Debug.LogError("Correct Answer sequence is null");
                return;
            }

            // Brings ResponseSequence up to date first, so tiles already placed are not chosen
            // again.
            RefreshResponseSequence();
            var activeTiles = _availableTileAnchors.FindAll(t => t.gameObject.activeInHierarchy);

            for (var i = 0; i < correctSequence.Count; i++)
            {
                var emptyDropzone = GetEmptyDropzone();
                var targetTileText = correctSequence[i].Text;
                var nextTile = activeTiles.FirstOrDefault(t => t.TileTextData.Text.Equals(targetTileText, StringComparison.OrdinalIgnoreCase) && !ResponseSequence.Contains(t));
                if (nextTile == null || emptyDropzone == null)
                {
                    Debug.LogWarning($"failed to ForceCorrectAnswer: {targetTileText}");
                    continue;
                }

                if (_silentEGroup != null && _silentEGroup.Assembled)
                {
                    // Once a group is assembled, each following tile goes into the group's center
                    // zone instead of the first empty zone.
                    await _silentEGroup.CenterDropzone.SetTile(nextTile, 1, true);
                }
                else
                {
                    await emptyDropzone.SetTile(nextTile, _tileTweenDuration);
                    if (nextTile.IsSilentETile() && _silentEGroup != null)
                    {
                        // Waits until the silent-e group has assembled, so the next step's check
                        // on Assembled sees the new group. If the group is never created, for
                        // example when there are too few free zones, there is nothing to wait for.
                        await UniTask.WaitUntil(() => _silentEGroup is { Assembled: true });
                    }
                }

                // Refreshing after every step adds the tile just placed to ResponseSequence, so a
                // second target with the same text picks a different anchor.
                Refresh();
            }
        }

        /// <summary>
        /// Does nothing when no tile is placed. An assembled group is dismantled before any tile is
        /// returned, then every zone in list order that still holds a child returns its tile, with
        /// a refresh after each.
        /// </summary>
        public async UniTask ReturnAll()
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            if (_silentEGroup != null && _silentEGroup.Assembled)
            {
                _silentEGroup.GroupDismantledEvent -= OnGroupDismantledEvent;
                await _silentEGroup.DismantleGroup();
                _silentEGroup?.Dispose();
                _silentEGroup = null;
                Refresh();
            }

            for (var i = 0; i < _dropZones.Count; i++)
            {
                if (_dropZones[i].transform.childCount > 0)
                {
                    await _dropZones[i].ReturnTile(false, _tileTweenDuration);
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Plays each placed tile's audio in answer order first, and only then wiggles the tiles
        /// judged wrong.
        /// </summary>
        internal async UniTask WrongAnswerSegmentedPlayBack(string correctWord)
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            await HighlightResponse(correctWord);
            await HighlightIncorrectTiles(correctWord);
        }

        /// <summary>
        /// With an assembled group, tiles at locations -1 and 1 are outlined and played one by one,
        /// a tile at location 0 plays the group's audio instead, and any other value, such as 2,
        /// plays nothing for that tile. Without a group, every tile is played on its own.
        /// </summary>
        private async UniTask HighlightResponse(string correctWord)
        {
            if (string.IsNullOrWhiteSpace(correctWord))
            {
                Debug.LogError("correctWord is Null or Whitespace");
                return;
            }

            for (var i = 0; i < ResponseSequence.Count; i++)
            {
                if (_silentEGroup != null && _silentEGroup.Assembled)
                {
                    switch (_silentEGroup.GetDropzoneLocation(ResponseSequence[i].GameObject.transform.parent))
                    {
                        case -1:
                        case 1:
                            ResponseSequence[i].InstancedTile.OutlineActive = true;
                            await ResponseSequence[i].PlayAudioClip(TilesAnimationType.Selected);
                            ResponseSequence[i].InstancedTile.OutlineActive = false;
                            break;
                        case 0:
                            await _silentEGroup.PlayAudioClip(TilesAnimationType.Selected, true);
                            break;
                    }
                }
                else
                {
                    ResponseSequence[i].InstancedTile.OutlineActive = true;
                    await ResponseSequence[i].PlayAudioClip(TilesAnimationType.Selected);
                    ResponseSequence[i].InstancedTile.OutlineActive = false;
                }
            }
        }

        /// <summary>
        /// Builds the answer text tile by tile and compares it, ignoring case, with the prefix of
        /// correctWord of the same length. Once a prefix differs, every later prefix still holds
        /// that mismatch: for "cake" answered as "c","o","k","e", the tiles "o", "k" and "e" are
        /// all flagged. When the answer runs past the word, the prefix is the whole word and never
        /// equals the longer text, so "cakes" flags "s".
        /// </summary>
        private async UniTask HighlightIncorrectTiles(string correctWord)
        {
            if (string.IsNullOrWhiteSpace(correctWord))
            {
                Debug.LogError("correctWord is Null or Whitespace");
                return;
            }

            var wrongAnswerList = new List<ITile>();
            var tilePlayList = new List<UniTask>();
            var responseText = string.Empty;
            for (var i = 0; i < ResponseSequence.Count; i++)
            {
                responseText += ResponseSequence[i].TileTextData.Text;
                var verificationText = correctWord.Substring(0, Mathf.Min(responseText.Length, correctWord.Length));
                if (!verificationText.Equals(responseText, StringComparison.OrdinalIgnoreCase))
                {
                    var instancedTile = ResponseSequence[i].InstancedTile;
                    if (_silentEGroup != null && _silentEGroup.Assembled)
                    {
                        switch (_silentEGroup.GetDropzoneLocation(ResponseSequence[i].GameObject.transform.parent))
                        {
                            // Within a group, location 2 is skipped, 0 wiggles the whole group and
                            // 1 is flagged like a single tile; every other value leaves the switch
                            // and is flagged by the lines after it.
                            case 2:
                                continue;
                            case 0:
                                tilePlayList.Add(_silentEGroup.PlayAnimation(TilesAnimationType.Wiggling));
                                continue;
                            case 1:
                                instancedTile.OutlineActive = true;
                                wrongAnswerList.Add(instancedTile);
                                tilePlayList.Add(instancedTile.PlayAnimation(TilesAnimationType.Wiggling));
                                continue;
                        }
                    }

                    instancedTile.OutlineActive = true;
                    wrongAnswerList.Add(instancedTile);
                    tilePlayList.Add(instancedTile.PlayAnimation(TilesAnimationType.Wiggling));
                }
            }

            // The disappointed sound joins the wiggles, and WhenAll waits until the sound and
            // every animation have finished.
            tilePlayList.Add(_templatesAudioService.PlayAudio("SFXTileDisappointed", group: MixerGroupNames.SFX).AsUniTask());
            await UniTask.WhenAll(tilePlayList);
            // Only tiles flagged one by one are reset here; the Base animation is started without
            // being awaited.
            for (var i = 0; i < wrongAnswerList.Count; i++)
            {
                wrongAnswerList[i].OutlineActive = false;
                wrongAnswerList[i].PlayAnimation(TilesAnimationType.Base);
            }
        }

        /// <summary>
        /// Returns silently when the token is already cancelled. Each tile plays Hit in turn with
        /// one second between tiles; cancelling during a delay makes UniTask.Delay throw
        /// OperationCanceledException, which skips the reset loop.
        /// </summary>
        public async UniTask VoiceOverHighlight(CancellationToken cancellationToken = default)
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }
        
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            for (var i = 0; i < ResponseSequence.Count; i++)
            {
                await ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.Hit);
                await UniTask.Delay(new TimeSpan(0, 0, 0, 1), cancellationToken: cancellationToken);
            }

            for (var i = 0; i < ResponseSequence.Count; i++)
            {
                await ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.Base);
            }
        }

        /// <summary>
        /// Null is ignored; there is no duplicate check, so returning the same anchor twice queues
        /// it twice.
        /// </summary>
        public void ReturnReserveAnchor(ITileAnchor tileAnchor)
        {
            if (tileAnchor == null)
            {
                return;
            }

            ReservedAnchors.Enqueue(tileAnchor);
        }

        /// <summary>
        /// Slides an empty zone in only while a drag hovers a full zone and at least one zone is
        /// empty. The group's center and right zones are excluded, so an empty zone is never slid
        /// into those slots.
        /// </summary>
        private void OnDropzonePointerEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
            if (!dropZone.IsFull)
            {
                return;
            }

            if (!pointerEventData.dragging)
            {
                return;
            }

            if (!DropZonesAvailable())
            {
                return;
            }

            if (dropZone is not TileDropzone targetDropZone)
            {
                return;
            }

            if (_silentEGroup != null && _silentEGroup.Assembled)
            {
                if (targetDropZone.GetInstanceID() == _silentEGroup.CenterDropzone.GetInstanceID())
                {
                    return;
                }

                if (targetDropZone.GetInstanceID() == _silentEGroup.RightDropzone.GetInstanceID())
                {
                    return;
                }
            }

            SlideEmptyDropZone(targetDropZone);
        }

        /// <summary>
        /// Same rules as the pointer-enter path, triggered when a dragged item overlaps a zone
        /// rather than by the pointer.
        /// </summary>
        private void OnDropzoneDragItemOverlap(TileDropzone tileDropzone, IDragItem dragItem)
        {
            if (dragItem == null)
            {
                return;
            }

            if (!tileDropzone.IsFull)
            {
                return;
            }

            if (!DropZonesAvailable())
            {
                return;
            }

            if (_silentEGroup != null && _silentEGroup.Assembled)
            {
                if (tileDropzone.GetInstanceID() == _silentEGroup.CenterDropzone.GetInstanceID())
                {
                    return;
                }

                if (tileDropzone.GetInstanceID() == _silentEGroup.RightDropzone.GetInstanceID())
                {
                    return;
                }
            }

            SlideEmptyDropZone(tileDropzone);
        }

        /// <summary>
        /// Moves the first empty zone to the hovered zone's sibling index, which shifts the hovered
        /// zone and those after it one slot right: [A, B, C, empty] hovering B becomes [A, empty,
        /// B, C]. The layout is rebuilt at once so the gap appears during the drag.
        /// </summary>
        private void SlideEmptyDropZone(TileDropzone dropzone)
        {
            if (_pendingEmptyZone != null)
            {
                return;
            }

            _pendingEmptyZone = GetEmptyDropzone();
            if (_pendingEmptyZone == null)
            {
                return;
            }

            _pendingEmptyZone.DragItemAdded += OnSlideDragItemSet;
            _pendingEmptyZone.transform.SetSiblingIndex(dropzone.transform.GetSiblingIndex());
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }

        private void OnSlideDragItemSet(TileDropzone tileDropzone)
        {
            ClearEmptyZone();
        }

        /// <summary>
        /// A zone counts as empty when its transform has no children; the count stops as soon as it
        /// reaches requestCount, and an empty zone list returns false.
        /// </summary>
        private bool DropZonesAvailable(int requestCount = 1)
        {
            var availableZoneCount = 0;
            for (var i = 0; i < _dropZones.Count; i++)
            {
                if (_dropZones[i].transform.childCount <= 0)
                {
                    availableZoneCount++;
                }

                if (availableZoneCount >= requestCount)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans this transform's children in sibling order, not the _dropZones list, and returns
        /// the first child with no children that carries a TileDropzone, or null.
        /// </summary>
        private TileDropzone GetEmptyDropzone()
        {
            var dropFound = transform.GetChildren().Where(t => t.childCount <= 0).Where(t => t.gameObject.GetComponent<TileDropzone>() != null).Select(s => s.gameObject.GetComponent<TileDropzone>()).ToList().FirstOrDefault();
            return dropFound;
        }

        private void Refresh()
        {
            if (!_allowLayoutRefresh)
            {
                return;
            }

            RefreshHierarchy();
            RefreshResponseSequence();
        }

        /// <summary>
        /// Iterates a copy of the children, because SetAsLastSibling changes indices during the
        /// loop. Empty zones, and zones whose first child is inactive, move to the end in their
        /// original order: [E1, T1, E2, T2] becomes [T1, T2, E1, E2]. Grouped zones keep their
        /// place, and every child is expected to carry a TileDropzone.
        /// </summary>
        private void RefreshHierarchy()
        {
            var parentChildren = new List<Transform>(transform.GetChildren());
            for (var i = 0; i < parentChildren.Count; i++)
            {
                if (parentChildren[i].GetComponent<TileDropzone>().GroupedDropzone)
                {
                    continue;
                }

                if (parentChildren[i].childCount <= 0 || !parentChildren[i].GetChild(0).gameObject.activeInHierarchy)
                {
                    parentChildren[i].SetAsLastSibling();
                }
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }
        
        /// <summary>
        /// Clears every anchor after the first and moves their zones to the end, then builds the
        /// merged tile in the first anchor with the round color and centers it in its zone.
        /// </summary>
        public async UniTask ActivateCorrectAnswerMerge(TileTextData mergedTileData)
        {
            var firstAnchor = ResponseSequence[0];
            if (firstAnchor == null)
            {
                Debug.LogError("Tile Merge Failed");
                return;
            }
            
            // The effect is detached to the scene root before its world position is set further
            // down.
            _mergeEffect.transform.SetParent(null);
            for (var i = 1; i < ResponseSequence.Count; i++)
            {
                ResponseSequence[i].Clear();
                ResponseSequence[i].GameObject.transform.parent.SetAsLastSibling();
            }
            
            await firstAnchor.CreateTile(mergedTileData, _roundColorTile, false, _tileSizeMultiplier);
            
            var responseDropzone = firstAnchor.GetDragComponent().CurrentDropZone as TileDropzone;
            if (responseDropzone == null)
            {
                return;
            }

            responseDropzone.CenterChildToParent();
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            // Toggled off and back on one frame later, so the effect starts again at the merged
            // tile's position.
            _mergeEffect.SetActive(false);
            _mergeEffect.transform.position = firstAnchor.GameObject.transform.position;
            await UniTask.DelayFrame(1);
            _mergeEffect.SetActive(true);
            // Started without awaiting, so the sound plays alongside the CorrectAnswer animation.
            _templatesAudioService.PlayAudioUntilDone("SFXCorrectSubmit", group: MixerGroupNames.SFX);
            await firstAnchor.InstancedTile.PlayAnimation(TilesAnimationType.CorrectAnswer);
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            _templatesAudioService.PlayAudioUntilDone(mergedTileData.AudioAddressableKey, group: MixerGroupNames.SFX);
            await firstAnchor.PlayAudioClip(TilesAnimationType.Correct);
        }
        
        /// <summary>
        /// Reads zones in sibling order, so the sequence matches what is on screen; zones with no
        /// anchor or that are inactive are left out.
        /// </summary>
        public void RefreshResponseSequence()
        {
            ResponseSequence = new List<ITileAnchor>();
            for (var i = 0; i < gameObject.transform.childCount; i++)
            {
                var tileDropzone = gameObject.transform.GetChild(i).GetComponent<TileDropzone>();
                if (tileDropzone == null || tileDropzone.TileAnchor == null || !tileDropzone.gameObject.activeInHierarchy)
                {
                    continue;
                }

                ResponseSequence.Add(tileDropzone.TileAnchor);
            }

            TileSequencerRefreshed?.Invoke(ResponseSequence);
        }

        /// <summary>
        /// The shuffle seed is the current minute, so the same responses give the same order within
        /// a minute. With six anchors and four responses, anchors 0 to 3 get tiles and anchors 4
        /// and 5 go to the reserve with empty drag text; responses beyond the anchor count are left
        /// out.
        /// </summary>
        private async UniTask PopulateTiles(IEnumerable<TileTextData> availableResponses)
        {
            var randomGen = new System.Random(DateTime.Now.Minute);
            var randomizedAnswers = availableResponses.OrderBy(item => randomGen.Next()).ToList();
            ReservedAnchors = new Queue<ITileAnchor>();

            for (var i = 0; i < _availableTileAnchors.Count; i++)
            {
                var tile = _availableTileAnchors[i];
                // Enqueue Reserved Tiles
                if (i >= randomizedAnswers.Count)
                {
                    ReservedAnchors.Enqueue(tile);
                    _dragAndDropService.RegisterDragItem<DefaultDragItem>(tile.gameObject, string.Empty);
                    continue;
                }

                _dragAndDropService.RegisterDragItem<DefaultDragItem>(tile.gameObject, randomizedAnswers[i].Text);
                await tile.CreateTile(randomizedAnswers[i], _roundColorTile, true, _tileSizeMultiplier);

                // A filled anchor's parent zone is switched on, so its tile is visible and counted
                // by RefreshResponseSequence.
                if (_availableTileAnchors[i].transform.parent.gameObject.activeInHierarchy == false)
                {
                    _availableTileAnchors[i].transform.parent.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Removes the two drag service callbacks registered in Initialize.
        /// </summary>
        private void OnDestroy()
        {
            _dragAndDropService.UnregisterInputChangedCallback(OnDragInputChanged);
            _dragAndDropService.UnregisterDragItemReturnedToOrigin(OnDragItemReturnedToOrigin);
        }
    }
}
