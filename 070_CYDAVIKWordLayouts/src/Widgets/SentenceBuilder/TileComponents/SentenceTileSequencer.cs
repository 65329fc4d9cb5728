/*
 * Runs a sentence-building answer row made of tile drop zones, some of them children of this
 * transform, and a pool of word tile anchors in an answer tray. Zenject injection registers the
 * drag-and-drop callbacks. Initialize must then register the drop zones and fill the anchors with
 * shuffled responses. When input changes or a tile returns to its origin, Refresh moves empty
 * zones to the end, rebuilds ResponseSequence from child order and raises TileSequencerRefreshed.
 * The playback methods walk ResponseSequence in order for voice-over, highlights and wrong-answer
 * feedback, and ForceCorrectAnswer fills the remaining zones with matching tiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using Cysharp.Threading.Tasks;
using TMPro;
using CYDAVIK.Reading.TilesService.Helpers;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.DropZones;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.WordLayouts.Widgets.SentenceBuilder.TileComponents
{
    public class SentenceTileSequencer : MonoBehaviour
    {
        /// <summary>
        /// Filled tiles in the sibling order of this transform's drop zone children. Each refresh
        /// assigns a new list, so a reference kept from earlier is not updated.
        /// </summary>
        public List<ITileAnchor> ResponseSequence { get; private set; } = new List<ITileAnchor>();
        /// <summary>
        /// Set only during RefreshHierarchy and the list rebuild in RefreshResponseSequence. Both
        /// run synchronously, so other code sees true only from calls made inside them, such as
        /// during a forced layout rebuild.
        /// </summary>
        public bool IsUpdatingLayout => _isUpdatingLayout;

        public event Action<List<ITileAnchor>> TileSequencerRefreshed = delegate { };

        [SerializeField] 
        private RectTransform _answerTrayTransform = null;

        [SerializeField] 
        private List<WordTileAnchor> _availableTileAnchors = null;

        [SerializeField]
        private List<TileDropzone> _dropZones = new List<TileDropzone>(10);
        
        [SerializeField] 
        private float _tileSizeMultiplier = 25f;

        [SerializeField] 
        private float _tileTweenDuration = 1f;

        private readonly ExhaustiveRandomColorPicker _colorPicker = new ExhaustiveRandomColorPicker();
        
        private IDragAndDropService _dragAndDropService = null;
        private ITemplatesAudioService _templatesAudioService = null;
        /// <summary>
        /// Drop zones whose direct parent is this transform. Initialize fills it, and
        /// RefreshHierarchy reorders only these zones.
        /// </summary>
        private List<Transform> _activeChildren = null;
        /// <summary>
        /// Picked once per Initialize and shared by every tile that PopulateTiles creates.
        /// </summary>
        private TileMaterialColor _roundTileColor;

        private bool _isUpdatingLayout = false;

        [Inject]
        private void InjectDependencies(IDragAndDropService dragAndDropService, ITemplatesAudioService templatesAudioService)
        {
            _dragAndDropService = dragAndDropService;

            // Both callbacks stay registered until OnDestroy unregisters them.
            _dragAndDropService.RegisterInputChangedCallback(OnInputChanged);
            _dragAndDropService.RegisterDragItemReturnedToOrigin(OnDragItemReturned);

            _templatesAudioService = templatesAudioService;
        }

        public async UniTask Initialize(List<TileTextData> availableResponses)
        {
            _activeChildren = new List<Transform>();
            foreach (var dropzone in _dropZones)
            {
                if (dropzone == null)
                {
                    continue;
                }

                // Zones under another parent are still registered for drops but are never
                // reordered.
                if (dropzone.transform.parent == transform)
                {
                    _activeChildren.Add(dropzone.transform);
                }

                dropzone.RegisterOnPointerEnterCallback(OnDropzonePointerEnter);
                dropzone.DragItemOverlap += OnDropzoneDragItemOverlap;
                _dragAndDropService.RegisterDropZone<TileDropzone>(dropzone.gameObject, new DropZoneData());
            }

            _roundTileColor = _colorPicker.ResolveRandomColor(TileMaterialColor.Random);
            await PopulateTiles(availableResponses);
        }

        public async UniTask PlayAnimationForAllTiles(TilesAnimationType animationType,
            CancellationToken cancellationToken = default)
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // All tiles animate in parallel. A null anchor or tile contributes an already
            // completed task.
            await UniTask.WhenAll(ResponseSequence.Select(tile => tile?.InstancedTile?.PlayAnimation(animationType) ?? UniTask.CompletedTask));
        }

        internal async UniTask SegmentedPlayBack(CancellationToken cancellationToken = default)
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            for (int i = 0; i < ResponseSequence.Count; i++)
            {
                // Clips play one after another, each waiting for the previous one to finish.
                await ResponseSequence[i].PlayAudioClip(TilesAnimationType.VO, cancellationToken);
            }
        }

        internal async UniTask WrongAnswerPlayback(List<TileTextData> correctAnswers, CancellationToken cancellationToken = default)
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            for (int i = 0; i < ResponseSequence.Count; i++)
            {
                // The first pass outlines each tile only while its sentence clip plays.
                ResponseSequence[i].InstancedTile.OutlineActive = true;
                await ResponseSequence[i].PlayAudioClip(TilesAnimationType.SentenceVO, cancellationToken);
                ResponseSequence[i].InstancedTile.OutlineActive = false;
            }

            var wrongAnswerList = new List<ITile>();
            var tasks = new List<UniTask>();
            // Tiles are judged by position with a case-insensitive match. For example, with
            // correct ["The","cat"] and response ["cat","the","sat"], index 0 compares "The" with
            // "cat" and index 1 "cat" with "the", both wrong, and index 2 lies past the correct
            // list, so all three tiles are marked wrong.
            for (var i = 0; i < ResponseSequence.Count; i++)
            {
                var isCorrect = false;
                if (i < correctAnswers.Count)
                {
                    isCorrect = correctAnswers[i].Text.Equals(ResponseSequence[i].TileTextData.Text,
                        StringComparison.OrdinalIgnoreCase);
                }

                if (!isCorrect)
                {
                    var wrongTile = ResponseSequence[i].InstancedTile;
                    wrongTile.OutlineActive = true;
                    wrongAnswerList.Add(wrongTile);
                    tasks.Add(wrongTile.PlayAnimation(TilesAnimationType.Wrong));
                }
            }
            
            // The disappointed sound plays alongside the Wrong animations, and the method waits
            // for all of them.
            tasks.Add(_templatesAudioService.PlayAudio("SFXTileDisappointed", cancellationToken: cancellationToken).AsUniTask());
            await UniTask.WhenAll(tasks);

            // Outlines are cleared, and each wrong tile goes back to Available one at a time.
            for (int i = 0; i < wrongAnswerList.Count; i++)
            {
                wrongAnswerList[i].OutlineActive = false;
                await wrongAnswerList[i].PlayAnimation(TilesAnimationType.Available);
            }
        }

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

            for (int i = 0; i < ResponseSequence.Count; i++)
            {
                await ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.VoiceOverHighlight);
                // A one-second gap follows each tile. Cancelling the token makes Delay throw
                // OperationCanceledException, so the reset loop below is then skipped.
                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: cancellationToken);
            }

            for (int i = 0; i < ResponseSequence.Count; i++)
            {
                await ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.Available);
            }
        }

        internal async UniTask AudioHighlight(CancellationToken cancellationToken = default)
        {
            if (ResponseSequence.Count <= 0)
            {
                return;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            for (int i = 0; i < ResponseSequence.Count; i++)
            {
                // Same pacing as VoiceOverHighlight, but each step plays the tile's clip instead
                // of its animation.
                await ResponseSequence[i].PlayAudioClip(TilesAnimationType.VoiceOverHighlight, cancellationToken);
                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: cancellationToken);
            }

            for (int i = 0; i < ResponseSequence.Count; i++)
            {
                await ResponseSequence[i].InstancedTile.PlayAnimation(TilesAnimationType.Available);
            }
        }

        public async UniTask ForceCorrectAnswer(List<TileTextData> correctSequence)
        {
            if (correctSequence == null || correctSequence.Count <= 0)
            {
                Debug.LogError($"Correct Answer sequence is null");
                return;
            }

            // Anchors not yet placed in a zone. Filling starts at ResponseSequence.Count, so the
            // tiles already placed are taken to be the leading words: with 2 placed and 5 correct
            // words, positions 2 to 4 are filled.
            var unusedTileAnchors = new HashSet<WordTileAnchor>(_availableTileAnchors);
            unusedTileAnchors.ExceptWith(ResponseSequence.OfType<WordTileAnchor>());
            for (var i = ResponseSequence.Count; i < correctSequence.Count; i++)
            {
                var dropZone = GetEmptyDropzone();
                // Picks the first unused anchor whose text matches, ignoring case. Because each
                // used anchor is removed below, a repeated word consumes a different anchor each
                // time.
                var nextTile = unusedTileAnchors.FirstOrDefault(t => t.TileTextData.Text.Equals(correctSequence[i].Text, StringComparison.OrdinalIgnoreCase));
                // A word with no matching anchor or no empty zone is skipped with a warning, and
                // later words are still tried.
                if (nextTile == null || dropZone == null)
                {
                    Debug.LogWarning($"failed to ForceCorrectAnswer: {correctSequence[i].Text}");
                    continue;
                }
                
                // SetTile is awaited so the tween ends before Refresh rebuilds the sequence after
                // each placement.
                await dropZone.SetTile(nextTile, _tileTweenDuration);
                Refresh();
                unusedTileAnchors.Remove(nextTile);
            }
        }

        /// <summary>
        /// Reacts only while dragging over an occupied zone and only when a free zone exists. It
        /// then slides the free zone into that position to make room.
        /// </summary>
        private void OnDropzonePointerEnter(IDropZone dropZone, UnityEngine.EventSystems.PointerEventData pointerEventData)
        {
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

            // The item already sitting in the zone sets the target index.
            SlideEmptyDropZone(dropZone, dropZone.GetDragItems()[0]);
        }

        /// <summary>
        /// Applies the same rule as pointer enter to overlap events, where arg2 is the dragged
        /// item.
        /// </summary>
        private void OnDropzoneDragItemOverlap(TileDropzone arg1, IDragItem arg2)
        {
            if (arg2 == null)
            {
                return;
            }

            if (!arg1.IsFull)
            {
                return;
            }

            if (!HasEmptyDropZone())
            {
                return;
            }

            SlideEmptyDropZone(arg1, arg2);
        }

        private void SlideEmptyDropZone(IDropZone dropZone, IDragItem dragItem)
        {
            var emptyDropZone = GetEmptyDropzone();
            if (emptyDropZone == null)
            {
                return;
            }

            // The first empty zone takes the sibling index of the transform that GetDropTransform
            // returns for the item. The layout is rebuilt at once so the row reflows in this
            // frame.
            emptyDropZone.transform.SetSiblingIndex(dropZone.GetDropTransform(dragItem).GetSiblingIndex());
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }

        private bool HasEmptyDropZone()
        {
            // A zone is empty when its transform has no children. An empty list gives false,
            // because All is true for it.
            return !_dropZones.All(t => t.transform.childCount <= 0);
        }

        private TileDropzone GetEmptyDropzone()
        {
            // Searches in serialized list order, not in on-screen order.
            return _dropZones.FirstOrDefault(t => t.transform.childCount <= 0);
        }

        private void OnInputChanged(IDragItem dragItem, IDropZone dropZone)
        {
            Refresh();
        }

        private void OnDragItemReturned(IDragItem dragItem)
        {
            ITileAnchor tileAnchor = dragItem.Transform.GetComponent<ITileAnchor>();
            if (tileAnchor != null)
            {
                // The returned tile's displayed text is restored from its TileTextData.
                tileAnchor.InstancedTile.Text = tileAnchor.TileTextData.Text;
            }

            // If the tray slot the tile came from was hidden, it is reactivated and the tray
            // layout is rebuilt.
            if (dragItem.OriginParent != null && !dragItem.OriginParent.gameObject.activeInHierarchy)
            {
                dragItem.OriginParent.gameObject.SetActive(true);
                LayoutRebuilder.ForceRebuildLayoutImmediate(_answerTrayTransform);
            }
            
            Refresh();
        }

        private void Refresh()
        {
            // The hierarchy is reordered first so that the sequence reads the new child order.
            RefreshHierarchy();
            RefreshResponseSequence();
        }

        private void RefreshHierarchy()
        {
            _isUpdatingLayout = true;
            for (int i = 0; i < _activeChildren.Count; i++)
            {
                // Empty zones move to the end, so filled zones stay contiguous at the front. For
                // example, children [A filled, B empty, C filled] become [A, C, B].
                if (_activeChildren[i].childCount <= 0)
                {
                    _activeChildren[i].SetAsLastSibling();
                }
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            _isUpdatingLayout = false;
        }

        public void RefreshResponseSequence()
        {
            _isUpdatingLayout = true;

            ResponseSequence = new List<ITileAnchor>();
            for (int i = 0; i < transform.childCount; i++)
            {
                // A child without a TileDropzone is logged and skipped. An empty zone adds
                // nothing.
                var dropZone = transform.GetChild(i).GetComponent<TileDropzone>();
                if (dropZone == null)
                {
                    Debug.LogWarning("Failed to Get Component: TileDropzone");
                    continue;
                }

                if (dropZone.TileAnchor != null)
                {
                    ResponseSequence.Add(dropZone.TileAnchor);
                }
            }

            _isUpdatingLayout = false;
            TileSequencerRefreshed?.Invoke(ResponseSequence);
        }

        private async UniTask PopulateTiles(IEnumerable<TileTextData> availableResponses)
        {
            // The seed is the current minute, so two runs started in the same minute of the hour
            // shuffle the same input into the same order. OrderBy on random keys does the
            // shuffling.
            System.Random randomGen = new System.Random(DateTime.Now.Minute);
            var randomizedAnswers =
                availableResponses.OrderBy(item => randomGen.Next())
                   .ToList();

            for (int i = 0; i < randomizedAnswers.Count; i++)
            {
                // Responses beyond the number of anchors are dropped with a warning.
                if (i >= _availableTileAnchors.Count)
                {
                    Debug.LogWarning($"Skipping: Index out of Bound = {i}");
                    continue;
                }

                // Each anchor is registered as a drag item with its response text before its tile
                // is created.
                _dragAndDropService
                   .RegisterDragItem<DefaultDragItem>(_availableTileAnchors[i].gameObject,
                        randomizedAnswers[i].Text);
                await _availableTileAnchors[i].CreateTile(randomizedAnswers[i], _roundTileColor, false, _tileSizeMultiplier);
                // The anchor's parent slot is activated first if hidden, then the anchor itself.
                if (!_availableTileAnchors[i].transform.parent.gameObject.activeInHierarchy)
                {
                    _availableTileAnchors[i].transform.parent.gameObject.SetActive(true);
                }

                _availableTileAnchors[i].gameObject.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            // The null checks cover destruction before injection has run.
            _dragAndDropService?.UnregisterDragItemReturnedToOrigin(OnDragItemReturned);
            _dragAndDropService?.UnregisterInputChangedCallback(OnInputChanged);
        }
    }
}
