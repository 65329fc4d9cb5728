/*
 * A pointer-event anchor that builds one 3D tile for a text item and drives pick-up, drop and
 * click feedback. CreateTile replaces any earlier tile and subscribes to game-block events that
 * toggle interactivity. It picks a tile size from the text length and an animation from the
 * phoneme data, creates the tile through the factory, moves it to the drag camera layer, and sizes
 * the anchor, its collider and a non-drop-zone parent to match. Clear hides the anchor and
 * destroys the tile. Begin-drag lifts the tile. Pointer-up either closes the drag, or raises
 * TileClickedEvent and, if CreateTile asked for it, plays the tile's audio.
 */
using System;
using System.Threading;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.WordLayouts.Utilities;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.CameraUtilities.API.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CYDAVIK.WordLayouts.TileComponents.Anchors
{
    [RequireComponent(typeof(RectTransform))]
    public class WordTileAnchor : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IPointerUpHandler,
        ITileAnchor
    {
        /// <summary>
        /// Null before CreateTile, after Clear, or when the factory returned no tile.
        /// </summary>
        public ITile InstancedTile { get; private set; }
        public TileMaterialColor TileColor { get; private set; }
        public TileTextData TileTextData { get; private set; }

        private ITileFactory _tileFactory;
        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider;
        private ITemplatesAudioService _templatesAudioService;

        private RectTransform _rectTransform;
        private GameBlockEvent _gameBlockEvent;
        /// <summary>
        /// Fetched at injection and resized in CreateTile, so a BoxCollider2D must sit on the same
        /// object.
        /// </summary>
        private BoxCollider2D _boxCollider2DComponent;

        [Inject]
        private void SetDependencies(
            ITileFactory tileFactory,
            ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider,
            ITemplatesAudioService templatesAudioService,
            GameBlockEvent gameBlockEvent)
        {
            // Cached at injection time, so the anchor must be injected before CreateTile runs.
            _rectTransform = transform as RectTransform;
            _boxCollider2DComponent = GetComponent<BoxCollider2D>();

            _tileFactory = tileFactory;
            _templatesAudioService = templatesAudioService;
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
            _gameBlockEvent = gameBlockEvent;
        }

        public async UniTask CreateTile(TileTextData tileTextData,
            TileMaterialColor tileMaterialColor = TileMaterialColor.Blue, bool playAudioOnClick = false,
            float tileSizeMultiplier = 1)
        {
            // DestroyImmediate removes the old tile at once, before a new one is created under the
            // same transform.
            if (InstancedTile != null)
                DestroyImmediate(InstancedTile.GameObject);

            // From here on, _interactable follows the blocked flag.
            _gameBlockEvent.Register(OnGameBlock);
            _playAudioOnClick = playAudioOnClick;
            TileTextData = tileTextData;

            // create new tile
            TileData tileData;

            // The default covers lengths outside 1–9. Example: "ship" (4) gives FourLetterRect,
            // while an empty or 12-letter text stays at NineLetterRect.
            var tileSize = TileSize.NineLetterRect;

            switch (TileTextData.Text.Length)
            {
                case 1:
                    tileSize = TileSize.OneLetterSquare;
                    break;
                case 2:
                    tileSize = TileSize.TwoLetterSquare;
                    break;
                case 3:
                    tileSize = TileSize.ThreeLetterSquare;
                    break;
                case 4:
                    tileSize = TileSize.FourLetterRect;
                    break;
                case 5:
                    tileSize = TileSize.FiveLetterRect;
                    break;
                case 6:
                    tileSize = TileSize.SixLetterRect;
                    break;
                case 7:
                    tileSize = TileSize.SevenLetterRect;
                    break;
                case 8:
                    tileSize = TileSize.EightLetterRect;
                    break;
                case 9:
                    tileSize = TileSize.NineLetterRect;
                    break;
            }

            this.TileColor = tileMaterialColor;

            // Phoneme data wins over the phoneme string; with neither present the tile falls back
            // to the Silent animation.
            if (tileTextData.PhonemeData != null)
                _phonemeAnimation = tileTextData.PhonemeData.PhonemeType;
            else
                _phonemeAnimation = !string.IsNullOrEmpty(tileTextData.Phoneme)
                    ? PhonemeSettings.GetPhonemeTypeFromText(tileTextData.Phoneme)
                    : PhonemeType.Silent;

            // Scale is the multiplier times 100 on each axis, e.g. a 1.5 multiplier gives (150,
            // 150, 150).
            tileData = new TileData(this.TileTextData.Text, tileSize)
            {
                TileMaterialColor = TileColor,
                Scale = Vector3.one * (tileSizeMultiplier * 100f),
                PhonemeType = this._phonemeAnimation
            };

            InstancedTile = await _tileFactory.CreateTile(tileData, transform);

            // When the factory returns null, sizing, layer change and activation are all skipped,
            // so the anchor keeps its earlier size and active state.
            if (InstancedTile == null)
                return;
            
            // Change the tile layer to the correct camera layer
            _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Drag2DOrthographic",
                InstancedTile.GameObject);

            // Resize Tile based on amount of letters
            var newRectSize = TileSizing.UnscaledTileRectSize(tileSize) * tileSizeMultiplier;
            // Moves the tile down by half the scaled rect height. Example: height 2 with
            // multiplier 1.5 gives a scaled height of 3 and a y of -1.5.
            InstancedTile.GameObject.transform.localPosition = new Vector3(0, -(newRectSize.y * 0.5f), 0);
            _rectTransform.sizeDelta = newRectSize;
            _boxCollider2DComponent.size = newRectSize;

            // A drop zone parent keeps its own size; any other parent is resized to fit the tile.
            if (transform.parent.GetComponent<IDropZone>() == null)
            {
                var parentRT = transform.parent.GetComponent<RectTransform>();
                parentRT.sizeDelta = newRectSize;
            }
            gameObject.SetActive(true);
        }

        public void Clear()
        {
            // The anchor is hidden at once. Destroy finishes later in the frame, but the
            // references are cleared immediately.
            gameObject.SetActive(false);
            if (InstancedTile != null)
                Destroy(InstancedTile.GameObject);

            InstancedTile = null;
            TileTextData = null;
        }

        public bool IsSilentETile()
        {
            return false;
        }

        public IDragItem GetDragComponent()
        {
            // Returns null when no IDragItem is on this object.
            return GetComponent<IDragItem>();
        }

        public GameObject GameObject => gameObject;

        public async UniTask PlayAudioClip(TilesAnimationType tilesAnimationType, CancellationToken cancellationToken = default)
        {
            // Text with no audio key plays neither audio nor animation.
            if (string.IsNullOrWhiteSpace(TileTextData.AudioAddressableKey))
                return;

            if (cancellationToken.IsCancellationRequested)
                return;

            // The animation and the audio run at the same time; the method completes when both
            // finish.
            await UniTask.WhenAll(
                InstancedTile.PlayAnimation(tilesAnimationType),
                _templatesAudioService
                    .PlayAudioUntilDone(TileTextData.AudioAddressableKey, cancellationToken: cancellationToken)
                    .AsUniTask());
        }

        /// <summary>
        /// Starts with an empty handler, so invoking it needs no subscriber.
        /// </summary>
        public event Action<ITileAnchor> TileClickedEvent = anchor =>
        {
        };

        private void OnGameBlock(bool isBlocked)
        {
            _interactable = !isBlocked;
        }

        /// <summary>
        /// True until a game-block event says otherwise.
        /// </summary>
        private bool _interactable = true;
        private bool _isDragging;
        private bool _playAudioOnClick;
        private PhonemeType _phonemeAnimation = PhonemeType.Silent;

        async void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (!_interactable)
                return;

            if (_isDragging)
                return;

            // The flag is set before the awaits, so a second begin-drag during the pickup sound is
            // ignored.
            _isDragging = true;

            await _templatesAudioService.PlayAudio("SFXManipulativePickup");


            await InstancedTile.PlayAnimation(TilesAnimationType.Lift);
        }

        /// <summary>
        /// Pointer up closes a drag with drop sound and lower then idle animations; with no drag it
        /// counts as a click, which also plays the tile's audio when CreateTile asked for it. While
        /// blocked, a drag in progress is not closed and the flag stays set.
        /// </summary>
        async void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (!_interactable)
                return;

            if (_isDragging)
            {
                _isDragging = false;

                _templatesAudioService?.PlayAudio("SFXDrop");

                // The drop sound is not awaited; the Lower and Idle animations run one after the
                // other.
                await InstancedTile.PlayAnimation(TilesAnimationType.Lower);
                await InstancedTile.PlayAnimation(TilesAnimationType.Idle);

                return;
            }
            // Reached only when no drag was in progress, so a click is a press and release without
            // a drag.
            TileClickedEvent?.Invoke(this);

            if (!_playAudioOnClick) { return; }

            // The Click animation plays along with the tile's audio.
            await PlayAudioClip(TilesAnimationType.Click);
        }

        /// <summary>
        /// Implementing pointer-down makes this object the press target, which is the object
        /// Unity's EventSystem sends the matching pointer-up to.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
        }
    }
}
