/*
 * Hosts one spawned letter tile inside a UI slot: it builds the tile from text data, sizes the
 * slot and its collider to fit, and turns pointer input into click events, drag sounds and tile
 * animations. CreateTile must run first, because it creates the tile, registers for the block
 * event that gates input, and stores the text data that audio playback and click handling read
 * later. Clear tears the tile down again and hides the slot.
 */
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.WordLayouts.Utilities;
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

#nullable enable

namespace CYDAVIK.WordLayouts.TileComponents.Anchors
{
    /// <summary>
    /// SetDependencies casts this RectTransform, and CreateTile writes its sizeDelta.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class PhonemeTileAnchor : MonoBehaviour, ITileAnchor, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler
    {
        /// <summary>
        /// Null until the factory call in CreateTile returns a tile, null again after Clear, and
        /// stays null if the factory returns null.
        /// </summary>
        public ITile? InstancedTile { get; private set; } = null;

        /// <summary>
        /// Starts with an empty handler, so invoking it never meets a null delegate when nobody has
        /// subscribed.
        /// </summary>
        public event Action<ITileAnchor> TileClickedEvent = (anchor) => { };

        private ITileFactory? _tileFactory;
        private ITemplateCameraUtilitiesProvider? _templateCameraUtilitiesProvider;
        private ITemplatesAudioService? _templatesAudioService;
        private GameBlockEvent? _gameBlockEvent;

        private RectTransform? _rectTransform;
        private BoxCollider2D? _boxCollider2DComponent;

        public TileMaterialColor TileColor { get; private set; }
        public TileTextData TileTextData { get; private set; }
        public GameObject GameObject => gameObject;
        /// <summary>
        /// Set per tile by CreateTile; when false, a plain click still raises TileClickedEvent but
        /// plays no audio.
        /// </summary>
        private bool _playAudioOnClick = false;
        /// <summary>
        /// Written only by OnGameBlock; while false, drag start and pointer up are ignored
        /// entirely.
        /// </summary>
        private bool _interactable = true;
        /// <summary>
        /// Marks a drag started by OnBeginDrag, so the next pointer up is handled as a drop rather
        /// than a click.
        /// </summary>
        private bool _isDragging = false;

        /// <summary>
        /// Components are looked up here at injection, so the sizing in CreateTile depends on
        /// injection having run on this object.
        /// </summary>
        [Inject]
        private void SetDependencies(ITileFactory tileFactory, ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider, ITemplatesAudioService templatesAudioService, GameBlockEvent gameBlockEvent)
        {
            _rectTransform = transform as RectTransform;
            _boxCollider2DComponent = GetComponent<BoxCollider2D>();

            _tileFactory = tileFactory;
            _gameBlockEvent = gameBlockEvent;
            _templatesAudioService = templatesAudioService;
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;
        }

        public async UniTask CreateTile(TileTextData tileTextData, TileMaterialColor tileMaterialColor = TileMaterialColor.Blue, bool playAudioOnClick = true, float tileSizeMultiplier = 1f)
        {
            // Rebuilding replaces any earlier tile, which is hidden at once because Destroy only
            // takes effect at the end of the frame.
            if (InstancedTile != null)
            {
                InstancedTile.GameObject.SetActive(false);
                Destroy(InstancedTile.GameObject);
                InstancedTile = null;
            }

            _gameBlockEvent!.Register(OnGameBlock);

            _playAudioOnClick = playAudioOnClick;
            TileTextData = tileTextData;

            PhonemeType phonemeType;

            // The phoneme type comes from explicit phoneme data when present, otherwise it is
            // parsed from the phoneme text, and it falls back to NA when that text is null or
            // empty.
            if (tileTextData.PhonemeData != null)
            {
                phonemeType = tileTextData.PhonemeData.PhonemeType;
            }
            else
            {
                phonemeType = !string.IsNullOrEmpty(tileTextData.Phoneme) ? 
                    PhonemeSettings.GetPhonemeTypeFromText(tileTextData.Phoneme) : 
                    PhonemeType.NA;
            }

            TileColor = tileMaterialColor;

            // Each character moves the size up one step, so "ship" (4 characters) gives M; lengths
            // of 9 or more, and an empty string, fall to the largest size.
            TileSize tileSize = TileTextData.Text.Length switch
            {
                1 => TileSize.XXS,
                2 => TileSize.XS,
                3 => TileSize.S,
                4 => TileSize.M,
                5 => TileSize.L,
                6 => TileSize.XL,
                7 => TileSize.XXL,
                8 => TileSize.XXXL,
                9 => TileSize.XXXXL,
                _ => TileSize.XXXXL,
            };

            // Scale is the multiplier times 100 on every axis, so a multiplier of 1.5 gives a
            // uniform scale of 150.
            TileData tileData = new TileData(TileTextData.Text, tileSize)
            {
                TileMaterialColor = TileColor,
                PhonemeType = phonemeType,
                Scale = Vector3.one * (tileSizeMultiplier * 100f),
            };
            ITile? instancedTile = await _tileFactory.CreateTile(tileData, transform);

            InstancedTile = instancedTile;

            // When the factory returns null, the slot is left unsized and inactive, because the
            // activation below is skipped.
            if (InstancedTile == null) { return; }

            _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity2DOrthographic", InstancedTile.GameObject);

            // For example, an unscaled rect of 100 by 80 with a multiplier of 0.5 gives 50 by 40
            // for the slot, the collider and the parent, and places the tile at y = -20, half its
            // height below the anchor.
            Vector2 rectSize = TileSizing.UnscaledTileRectSize(tileSize) * tileSizeMultiplier;

            InstancedTile.GameObject.transform.localPosition = new Vector3(0f, -(rectSize.y * 0.5f), 0f);

            _rectTransform.sizeDelta = rectSize;
            _boxCollider2DComponent.size = rectSize;

            // A parent drop zone sizes itself to its child, so only a parent that is not a drop
            // zone is resized here.
            if (transform.parent.GetComponent<IDropZone>() == null)
            {
                transform.parent.GetComponent<RectTransform>().sizeDelta = rectSize;
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the slot first, destroys the tile, and replaces the text data with a new default
        /// instance.
        /// </summary>
        public void Clear()
        {
            gameObject.SetActive(false);
            if (InstancedTile != null)
            {
                Destroy(InstancedTile.GameObject);
                InstancedTile = null;
            }

            TileTextData = new TileTextData();
        }

        /// <summary>
        /// A tile counts as silent-e only when its displayed text contains an underscore; with no
        /// tile, the answer is false.
        /// </summary>
        public bool IsSilentETile()
        {
            if(InstancedTile == null)
            {
                return false;
            }

            return InstancedTile.Text.Contains("_");
        }

        /// <summary>
        /// Returns with no sound or animation when there is no audio key or the token is already
        /// cancelled; otherwise the clip and the given animation run together, and the task ends
        /// when both have finished.
        /// </summary>
        public async UniTask PlayAudioClip(TilesAnimationType tilesAnimationType, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(TileTextData.AudioAddressableKey))
            {
                return;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            await UniTask.WhenAll(
                _templatesAudioService.PlayAudioUntilDone(TileTextData.AudioAddressableKey, cancellationToken: cancellationToken).AsUniTask(),
                InstancedTile.PlayAnimation(tilesAnimationType));
        }

        public IDragItem GetDragComponent()
        {
            return GetComponent<IDragItem>();
        }

        private void OnGameBlock(bool isBlocked)
        {
            _interactable = !isBlocked;
        }

        /// <summary>
        /// Gives drag feedback once per drag: the pickup sound plays first, then the tile's own
        /// clip with the swap animation.
        /// </summary>
        async void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (!_interactable) return;
            if(_isDragging) return;

            _isDragging = true;
            await _templatesAudioService.PlayAudio("SFXManipulativePickup");
            await PlayAudioClip(TilesAnimationType.Swap);
        }

        /// <summary>
        /// After a drag, this acts as the drop: it plays the drop sound, then the Land and Idle
        /// animations, and raises no click event. Without a drag, it raises TileClickedEvent and
        /// can also play the click clip.
        /// </summary>
        async void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (!_interactable) return;
            if (_isDragging)
            {
                _isDragging = false;
                if (InstancedTile == null) { return; }
                _templatesAudioService?.PlayAudio("SFXDrop");
                await InstancedTile.PlayAnimation(TilesAnimationType.Land);
                // Clear or CreateTile may destroy the tile while Land is playing, so the tile is
                // checked again before Idle.
                if (InstancedTile != null)
                {
                    await InstancedTile.PlayAnimation(TilesAnimationType.Idle);
                }
                return;
            }

            TileClickedEvent?.Invoke(this);

            if (!_playAudioOnClick) { return; }

            await PlayAudioClip(TilesAnimationType.Click);
        }

        /// <summary>
        /// Kept empty on purpose: Unity's event system delivers pointer up only to an object that
        /// also handles pointer down.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
        }
    }
}
