/*
 * Arranges phoneme tiles that a player drags into a row of drop zones, and reports that row's
 * order as ResponseSequence. Initialize must run first: it wires the drop-zone and drag-and-drop
 * service callbacks, then shuffles the answers onto the tile anchors. Each drop, return or input
 * change runs Refresh, which pushes empty zones to the end of the hierarchy and rebuilds
 * ResponseSequence from sibling order, raising TileSequencerRefreshed. While a tile is dragged
 * over a full zone, an empty zone is moved into that spot to open a gap. The public async methods
 * play feedback over the current sequence: merge, forced answer, voice-over and wrong-answer
 * playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Helpers;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using CYDAVIK.WordLayouts.TileComponents.DropZones;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.WordBuilder.TileComponents
{
    public class WordTileSequencer : MonoBehaviour
    {
        private readonly ExhaustiveRandomColorPicker _colorPicker = new();

        [SerializeField]
        private List<TileDropzone> _dropZones = new(10);

        /// <summary>
        /// Passed to every CreateTile call, both for the shuffled tiles and for the merged tile.
        /// </summary>
        [SerializeField]
        private float _tileSizeMultiplier = 25f;

        /// <summary>
        /// Tween duration used when ForceCorrectAnswer places tiles and when ReturnAll sends them
        /// back.
        /// </summary>
        [SerializeField]
        private float _tileTweenDuration = 1f;

        /// <summary>
        /// Pool of anchors: PopulateTiles pairs anchor i with shuffled answer i, and
        /// ForceCorrectAnswer searches the active ones by text.
        /// </summary>
        [SerializeField]
        private List<PhonemeTileAnchor> _availableTileAnchors;

        [SerializeField]
        private GameObject _mergeEffect;

        private bool _isUpdatingLayout = false;
        private IDragAndDropService _dragAndDropService;
        /// <summary>
        /// Drop zones parented directly to this transform; only these are reordered by
        /// RefreshHierarchy.
        /// </summary>
        private List<Transform> _activeChildren;
        /// <summary>
        /// Picked once in Initialize, so every tile of the round, including the merged tile, shares
        /// one material colour.
        /// </summary>
        private TileMaterialColor _roundTileColor;
        private ITemplatesAudioService _templatesAudioService;
        /// <summary>
        /// Cleared when a zone reports an added item and set again when a zone's tween completes,
        /// so IsReadyToCheckAnswer is false while a tile is still moving into place.
        /// </summary>
        private bool _isDragComplete = true;

        /// <summary>
        /// Anchors of filled drop zones in sibling order; RefreshResponseSequence assigns a new
        /// list each time instead of editing this one.
        /// </summary>
        public List<ITileAnchor> ResponseSequence { get; private set; } = new();
        public bool IsUpdatingLayout => _isUpdatingLayout;
        public bool IsReadyToCheckAnswer => _isDragComplete;
        /// <summary>
        /// Starts with an empty handler, so the event has a delegate even before anyone subscribes.
        /// </summary>
        public event Action<List<ITileAnchor>> TileSequencerRefreshed = organizer => { };

        [Inject]
        private void InjectDependencies(
            ITemplatesAudioService templatesAudioService
        )
        {
            _templatesAudioService = templatesAudioService;
        }

        public async UniTask Initialize(IDragAndDropService dragAndDropService, List<TileTextData> availableResponses)
        {
            _dragAndDropService = dragAndDropService;
            _dragAndDropService.RegisterInputChangedCallback(OnInputChanged);
            _dragAndDropService.RegisterDragItemReturnedToOrigin(OnDragItemReturned);
            _activeChildren = new List<Transform>();

            // Null entries are skipped; each other zone gets its four handlers and is registered
            // with the service before any tiles are populated.
            for (int i = 0; i < _dropZones.Count; i++)
            {
                TileDropzone dropZone = _dropZones[i];

                if (dropZone == null)
                {
                    continue;
                }

                if (dropZone.transform.parent == transform)
                {
                    _activeChildren.Add(dropZone.transform);
                }

                dropZone.RegisterOnPointerEnterCallback(OnDropzonePointerEnter);
                dropZone.DragItemOverlap += OnDropzoneDragItemOverlap;
                dropZone.DragItemAdded += OnDropzoneDragItemAdded;
                dropZone.DragItemTweenCompleted += OnDropzoneDragItemTweenCompleted;

                _dragAndDropService.RegisterDropZone<TileDropzone>(dropZone.gameObject, new DropZoneData());
            }

            // Chosen before PopulateTiles because every CreateTile call there needs the round
            // colour.
            _roundTileColor = _colorPicker.ResolveRandomColor(TileMaterialColor.Random);
            await PopulateTiles(availableResponses: availableResponses);
        }

        public async UniTask ActivateCorrectAnswerMerge(TileTextData mergedTileData)
        {
            // Needs at least one anchor in ResponseSequence; indexing an empty list throws
            // ArgumentOutOfRangeException before the null check is reached.
            ITileAnchor firstAnchor = ResponseSequence[0];

            if (firstAnchor == null)
            {
                Debug.LogError("Tile Merge Failed");
                return;
            }

            // Detaching the effect lets its world position be set from the first anchor further
            // down without depending on this object's layout.
            _mergeEffect.transform.SetParent(null);

            // Each anchor after the first is cleared and its parent moved to the end of the row,
            // leaving the first anchor to hold the merged tile.
            for (int i = 1; i < ResponseSequence.Count; i++)
            {
                ResponseSequence[i].Clear();
                ResponseSequence[i].GameObject.transform.parent.SetAsLastSibling();
            }

            await firstAnchor.CreateTile(
                tileData: mergedTileData,
                materialColor: _roundTileColor,
                tileSizeMultiplier: _tileSizeMultiplier);

            // If the first anchor's drag item is not in a TileDropzone, the merged tile stays but
            // no centring, effect or audio runs.
            if (firstAnchor.GetDragComponent().CurrentDropZone is not TileDropzone tileDropzone)
            {
                return;
            }

            tileDropzone.CenterChildToParent();
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            // Disabling, moving, then re-enabling one frame later restarts the effect at the
            // merged tile's position.
            _mergeEffect.SetActive(false);
            _mergeEffect.transform.position = firstAnchor.GameObject.transform.position;
            await UniTask.DelayFrame(1);

            _mergeEffect.SetActive(true);
            _templatesAudioService.PlayAudioUntilDone("SFXCorrectSubmit", null, MixerGroupNames.SFX);
            await firstAnchor.InstancedTile.PlayAnimation(TilesAnimationType.MergeFlipped);
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

            // The merged word's audio starts only after the merge animation has finished.
            _templatesAudioService.PlayAudioUntilDone(mergedTileData.AudioAddressableKey, null, MixerGroupNames.SFX);
            await firstAnchor.PlayAudioClip(TilesAnimationType.Audio);
        }

        public async UniTask ForceCorrectAnswer(List<TileTextData> correctSequence)
        {
            // A null or empty sequence logs an error and changes nothing.
            if (correctSequence is not { Count: > 0 })
            {
                Debug.LogError("Correct Answer sequence is null");
                return;
            }

            // Refreshed first so tiles already placed by the player count as used in the Contains
            // check below.
            RefreshResponseSequence();

            List<PhonemeTileAnchor> activeTiles = _availableTileAnchors.FindAll(t => t.gameObject.activeInHierarchy);

            for (int i = 0; i < correctSequence.Count; ++i)
            {
                var emptyDropzone = GetEmptyDropzone();
                string targetTileText = correctSequence[i].Text;

                // Matching ignores case and skips anchors already in the sequence. Example:
                // correct "a","a" with two active "a" tiles: after the first is placed and the
                // sequence refreshed, it is excluded, so the second "a" fills the next empty zone.
                PhonemeTileAnchor targetAnchor = activeTiles.FirstOrDefault(t =>
                    t.TileTextData.Text.Equals(targetTileText, StringComparison.InvariantCultureIgnoreCase) &&
                    !ResponseSequence.Contains(t));

                // A missing tile or a full row skips only this element with a warning; later
                // elements are still tried.
                if (targetAnchor == null || emptyDropzone == null)
                {
                    Debug.LogWarning($"failed to ForceCorrectAnswer: {targetTileText}");
                    continue;
                }

                await emptyDropzone.SetTile(targetAnchor, _tileTweenDuration);
                RefreshResponseSequence();
            }

            // Also moves empty zones behind the placed tiles and raises TileSequencerRefreshed.
            Refresh();
        }

        /// <summary>
        /// Animates all tiles in order of reading
        /// </summary>
        public async UniTask VoiceOverHighlight(CancellationToken cancellationToken = default)
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            // Cancellation is checked here and by the one-second delay, where UniTask.Delay throws
            // OperationCanceledException; the hover animations are not given the token.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Tiles hover one at a time in sequence order, each followed by a one-second pause;
            // none return to Idle until after the last pause.
            for (int i = 0; i < ResponseSequence.Count; i++)
            {
                await ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.Hover);
                await UniTask.Delay(new TimeSpan(0, 0, 0, 1), false, PlayerLoopTiming.Update, cancellationToken);
            }

            for (int i = 0; i < ResponseSequence.Count; i++)
            {
                await ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.Idle);
            }
        }

        public async UniTask ReturnAll()
        {
            // Relies on ResponseSequence being current: if it is empty, nothing is returned even
            // when zones still hold children.
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            // Walks zones in _dropZones order, not hierarchy order, setting each occupied zone's
            // tile to Idle before sending it back.
            for (int i = 0; i < _dropZones.Count; i++)
            {
                if (_dropZones[i].transform.childCount <= 0)
                {
                    continue;
                }

                ITile tile = _dropZones[i].TileAnchor?.InstancedTile;

                if (tile is not null)
                {
                    await tile.PlayAnimation(TilesAnimationType.Idle);
                }

                await _dropZones[i].ReturnTile(false, _tileTweenDuration);
            }

            Refresh();
        }

        public async UniTask PlayAnimationForAllTiles(TilesAnimationType animationType, CancellationToken cancellationToken = default)
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Awaiting the sequence of tasks runs every animation at once and completes when all
            // have finished; a null anchor or tile contributes an already completed task.
            await ResponseSequence.Select(tile => tile?.InstancedTile?.PlayAnimation(animationType) ?? UniTask.CompletedTask);
        }

        internal async UniTask WrongAnswerSegmentedPlayBack(string correctWord)
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            // Each tile is outlined only while its hover sound plays, one tile after another,
            // before the incorrect tiles are marked.
            for (int i = 0; i < ResponseSequence.Count; i++)
            {
                // animating outline materials locally
                ResponseSequence[i].InstancedTile.OutlineActive = true;
                await ResponseSequence[i].PlayAudioClip(TilesAnimationType.HoverSound);
                ResponseSequence[i].InstancedTile.OutlineActive = false;
            }

            await HighlightIncorrectTiles(correctWord);
        }

        private async UniTask HighlightIncorrectTiles(string correctWord)
        {
            if (string.IsNullOrWhiteSpace(correctWord))
            {
                Debug.LogError("correctWord is Null or Whitespace");
                return;
            }

            List<ITile> wrongAnswerList = new();
            List<UniTask> animationTasks = new();
            string seed = string.Empty;

            // Each tile's text is appended to seed and compared with the same-length start of
            // correctWord. For "cat" with tiles "c","t","a": seed "c" matches; "ct" against "ca"
            // fails; "cta" against "cat" fails. Once one prefix fails, every later tile fails too,
            // because seed keeps the wrong text.
            for (int i = 0; i < ResponseSequence.Count; ++i)
            {
                bool responseMatches = false;

                // This bound compares a tile index with a character count, so a tile at index
                // correctWord.Length or beyond is marked unmatched.
                if (i < correctWord.Length)
                {
                    seed += ResponseSequence[i].TileTextData.Text;
                    // Once seed is longer than correctWord, the substring is the whole word,
                    // shorter than seed, so the comparison fails.
                    responseMatches = correctWord.Substring(0, Math.Min(correctWord.Length, seed.Length)).Equals(seed, StringComparison.InvariantCultureIgnoreCase);
                }

                if (responseMatches)
                {
                    continue;
                }

                var instancedTile = ResponseSequence[i].InstancedTile;
                instancedTile.OutlineActive = true;
                wrongAnswerList.Add(instancedTile);
                animationTasks.Add(instancedTile.PlayAnimation(TilesAnimationType.Unmatched));
            }

            // tile bloop sound
            animationTasks.Add(_templatesAudioService.PlayAudio("SFXTileDisappointed", null, group: MixerGroupNames.SFX).AsUniTask());

            // Waits for the unmatched animations and the disappointed sound together; the sound is
            // queued even when no tile is wrong.
            await UniTask.WhenAll(animationTasks);

            // clearing outline material
            for (int i = 0; i < wrongAnswerList.Count; i++)
            {
                wrongAnswerList[i].OutlineActive = false;
                // Idle is started without awaiting, so the method returns as soon as the outlines
                // are cleared.
                _ = wrongAnswerList[i].PlayAnimation(TilesAnimationType.Idle);
            }
        }

        private void OnDropzonePointerEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
            // Acts only when the entered zone already holds a tile, the pointer is mid-drag and
            // some zone is empty; the gap then opens at the zone's first drag item.
            if (!dropZone.IsFull)
            {
                return;
            }

            if (!pointerEventData.dragging)
            {
                return;
            }

            if (!HasEmptyDropZone())
            {
                return;
            }

            SlideEmptyDropZone(dropZone, dropZone.GetDragItems()[0]);
        }

        /// <summary>
        /// Same gap logic as pointer entry, but driven by a drag item overlapping the zone.
        /// </summary>
        private void OnDropzoneDragItemOverlap(TileDropzone dropZone, IDragItem item)
        {
            if (item is null)
            {
                return;
            }

            if (!dropZone.IsFull)
            {
                return;
            }

            if (!HasEmptyDropZone())
            {
                return;
            }

            SlideEmptyDropZone(dropZone, item);
        }

        private void OnDropzoneDragItemAdded(IDropZone dropzone)
        {
            _isDragComplete = false;
        }

        private void OnDropzoneDragItemTweenCompleted()
        {
            _isDragComplete = true;
        }

        /// <summary>
        /// Produces an gap in the sequence to indicate where the dragged item could be placed
        /// </summary>
        /// <param name="dropZone"></param>
        /// <param name="dragItem"></param>
        private void SlideEmptyDropZone(IDropZone dropZone, IDragItem dragItem)
        {
            // Does nothing when no zone is empty. Moving the empty zone to the drop transform's
            // sibling index and rebuilding the layout at once makes the gap appear this frame.
            TileDropzone emptyDropZone = GetEmptyDropzone();

            if (emptyDropZone == null)
            {
                return;
            }

            emptyDropZone.transform.SetSiblingIndex(dropZone.GetDropTransform(dragItem).GetSiblingIndex());
            LayoutRebuilder.ForceRebuildLayoutImmediate(gameObject.transform as RectTransform);
        }

        private bool HasEmptyDropZone()
        {
            // A zone counts as empty when its transform has no children; with no zones at all, All
            // is true and this returns false.
            return !_dropZones.All(t => t.transform.childCount > 0);
        }

        private TileDropzone GetEmptyDropzone()
        {
            // First childless zone in _dropZones order, or null when every zone has a child.
            return _dropZones.FirstOrDefault(t => t.transform.childCount <= 0);
        }

        private void OnInputChanged(IDragItem dragItem, IDropZone dropZone)
        {
            Refresh();
        }

        private void OnDragItemReturned(IDragItem dragItem)
        {
            Refresh();
        }

        /// <summary>
        /// Platform for UI organization before <see cref="WordTileSequencer.ResponseSequence"/>
        /// </summary>
        private void Refresh()
        {
            // The hierarchy is tidied first, so the sequence is read after the final layout pass.
            RefreshHierarchy();
            RefreshResponseSequence();
        }

        /// <summary>
        /// retains the user's sequence of dropped tiles by moving empty dropzones
        /// </summary>
        private void RefreshHierarchy()
        {
            _isUpdatingLayout = true;

            // Moving each empty zone to the end keeps the filled zones in their relative order at
            // the front: [A, empty, B] becomes [A, B, empty].
            for (int i = 0; i < _activeChildren.Count; i++)
            {
                if (_activeChildren[i].childCount <= 0)
                {
                    _activeChildren[i].SetAsLastSibling();
                }
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            _isUpdatingLayout = false;
        }

        /// <summary>
        /// refreshes the order of player responses, invokes <see cref="TileSequencerRefreshed"/>
        /// </summary>
        public void RefreshResponseSequence()
        {
            _isUpdatingLayout = true;
            ResponseSequence = new List<ITileAnchor>();

            // Children without a TileDropzone are logged and skipped, and zones without an anchor
            // are left out, so the list holds only placed tiles in sibling order.
            for (int i = 0; i < transform.childCount; i++)
            {
                TileDropzone t = transform.GetChild(i).GetComponent<TileDropzone>();

                if (t == null)
                {
                    Debug.LogWarning("Failed to Get Component: TileDropzone");
                    continue;
                }

                if (t.TileAnchor is not null)
                {
                    ResponseSequence.Add(t.TileAnchor);
                }
            }

            // The flag is cleared before listeners run, so handlers see IsUpdatingLayout as false.
            _isUpdatingLayout = false;
            TileSequencerRefreshed?.Invoke(ResponseSequence);
        }

        private async UniTask PopulateTiles(List<TileTextData> availableResponses)
        {
            // Seeded with the current minute (0–59); each answer gets one random key and OrderBy
            // sorts by it to shuffle.
            System.Random randomGen = new(DateTime.Now.Minute);

            var randomizedAnswers = availableResponses
                .OrderBy(item => randomGen.Next()).ToList();

            for (int i = 0; i < randomizedAnswers.Count; i++)
            {
                // Answers beyond the anchor count are skipped with one warning each; anchors
                // beyond the answer count are left untouched.
                if (i >= _availableTileAnchors.Count)
                {
                    Debug.LogWarning($"Skipping: Index out of Bound = {i}");
                    continue;
                }

                // The anchor is registered as a drag item, with the answer text as the second
                // argument, before its tile is built.
                _dragAndDropService.RegisterDragItem<DefaultDragItem>(
                        _availableTileAnchors[i].gameObject,
                        randomizedAnswers[i].Text);

                await _availableTileAnchors[i].CreateTile(
                        tileTextData: randomizedAnswers[i],
                        tileMaterialColor: _roundTileColor,
                        tileSizeMultiplier: _tileSizeMultiplier);

                // activating dark-5 wells only when they become populated with tile components
                if (!_availableTileAnchors[i].transform.parent.gameObject.activeInHierarchy)
                {
                    _availableTileAnchors[i].transform.parent.gameObject.SetActive(true);
                }
            }
        }

        private void OnDestroy()
        {
            // Null-conditional calls cover a destroy that happens before Initialize has run.
            _dragAndDropService?.UnregisterDragItemReturnedToOrigin(OnDragItemReturned);
            _dragAndDropService?.UnregisterInputChangedCallback(OnInputChanged);
        }
    }
}
