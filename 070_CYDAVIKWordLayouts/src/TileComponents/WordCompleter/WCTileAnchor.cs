/*
 * Builds one tile under its own transform through an injected tile factory. It then sizes its
 * RectTransform and BoxCollider2D to match the tile and can play the tile's audio with a bounce
 * when pressed. Zenject must call SetDependencies before CreateTile, because that method caches
 * the RectTransform, the collider and the services CreateTile uses. Each CreateTile call replaces
 * the previous tile. Pointer presses reach PlayAudioClip only while the play-on-click flag is set,
 * and either CreateTile or SetPlayAudioOnClick can change that flag.
 */
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.WordLayouts.Utilities;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CYDAVIK.WordLayouts.TileComponents.WordCompleter
{
    [RequireComponent(typeof(RectTransform))]
    public class WCTileAnchor : MonoBehaviour, IPointerDownHandler
    {
        public ITile InstancedTile { get; private set; }
        public TileTextData TileTextData { get; private set; }

        /// <summary>
        /// Uniform scale given to every tile's TileData. The layout rect is computed separately
        /// from UnscaledTileRectSize, so this value does not affect the collider size.
        /// </summary>
        private static readonly float DefaultTileSize = 4500;
        
        private ITileFactory _tileFactory;
        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider;
        private ITemplatesAudioService _templatesAudioService;

        private RectTransform _rectTransform;

        private bool _playAudioOnClick;
        private BoxCollider2D _boxCollider2DComponent;

        /// <summary>
        /// Runs at injection time. CreateTile later sets this collider's size, so a BoxCollider2D
        /// is expected on the same GameObject.
        /// </summary>
        [Inject]
        private void SetDependencies(ITileFactory tileFactory, ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider, ITemplatesAudioService templatesAudioService)
        {
            _rectTransform = transform as RectTransform;
            _tileFactory = tileFactory;
            _templatesAudioService = templatesAudioService;
            _templateCameraUtilitiesProvider = templateCameraUtilitiesProvider;

            _boxCollider2DComponent = GetComponent<BoxCollider2D>();
        }
        
        public async UniTask CreateTile(TileTextData tileTextData, TileSize tileSize, bool playAudioOnClick, 
            float tileSizeMultiplier = 1f, TileMaterialColor tileMaterialColor = TileMaterialColor.Random)
        {
            // Destroys any earlier tile at once, so only one tile lives under this anchor.
            if (InstancedTile != null)
            {
                DestroyImmediate(InstancedTile.GameObject);
            }
            
            // The flag and TileTextData are stored before the awaited factory call, so they hold
            // the new values even if creation yields no tile.
            _playAudioOnClick = playAudioOnClick;

            TileTextData = tileTextData;
            var tileData = new TileData(TileTextData.Text, tileSize)
            {
                Scale = Vector3.one * DefaultTileSize,
                TileMaterialColor = tileMaterialColor,
            };

            // Same rule as PhonemeData: a null or empty phoneme string becomes NA, anything else
            // is mapped by PhonemeSettings.
            if (!string.IsNullOrEmpty(tileTextData.Phoneme))
            {
                tileData.PhonemeType = PhonemeSettings.GetPhonemeTypeFromText(tileTextData.Phoneme);
            }
            else
            {
                tileData.PhonemeType = PhonemeType.NA;
            }

            var tile = await _tileFactory.CreateTile(tileData, transform);

            InstancedTile = tile;

            // A null tile leaves the rect and collider at their previous sizes.
            if (InstancedTile == null)
            {
                return;
            }

            _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity2DOrthographic", InstancedTile.GameObject);

            // Example: Medium with multiplier 2 gives (3.9, 4.75) * 2 = (7.8, 9.5). The tile sits
            // at local y -4.75, half the height down, and the rect and collider both become 7.8 by
            // 9.5.
            var rectSize = UnscaledTileRectSize(tileSize) * tileSizeMultiplier;
            InstancedTile.GameObject.transform.localPosition = new Vector3(0, -(rectSize.y * 0.5f), 0);
            _rectTransform.sizeDelta = rectSize;
            _boxCollider2DComponent.size = rectSize;
        }

        /// <summary>
        /// Toggles click playback on an existing tile without rebuilding it.
        /// </summary>
        public void SetPlayAudioOnClick(bool playAudio)
        {
            _playAudioOnClick = playAudio;
        }

        /// <summary>
        /// Every height is 4.75; widths are 2.8 for Tiny and Small, 3.9 Medium, 4 Large, 5.9
        /// Sentence and 6.6 for Word and the three Yelp phases. Any other size returns
        /// Vector2.zero, which collapses the rect and collider. The widths differ from
        /// TileSizing.UnscaledTileRectSize.
        /// </summary>
        private static Vector2 UnscaledTileRectSize(TileSize tileSize)
        {
            switch (tileSize)
            {
                case TileSize.Tiny:
                    return new Vector2(2.8f, 4.75f);
                        
                
                case TileSize.Small:
                    return new Vector2(2.8f, 4.75f);

                case TileSize.Medium:
                    return new Vector2(3.9f, 4.75f);


                case TileSize.Large:
                    return new Vector2(4f, 4.75f);

                
                case TileSize.Sentence:
                    return new Vector2(5.9f, 4.75f);

                case TileSize.Word:
                    return new Vector2(6.6f, 4.75f);
                    case TileSize.YelpPhase3:
                    return new Vector2(6.6f, 4.75f);
                    case TileSize.YelpPhase4:
                    return new Vector2(6.6f, 4.75f);
                    case TileSize.YelpPhase5:
                    return new Vector2(6.6f, 4.75f);
                    

                default:
                    return default;
            }
        }
        
        /// <summary>
        /// Does nothing when the audio key is null or whitespace. Otherwise it starts the bounce
        /// animation, then completes only once the audio service reports the clip finished.
        /// </summary>
        public async UniTask PlayAudioClip()
        {  
           
            if (string.IsNullOrWhiteSpace(TileTextData.AudioAddressableKey))
                return;

            InstancedTile.PlayAnimation(TilesAnimationType.Bounce);

            var playInstance = await _templatesAudioService.PlayAudio(TileTextData.AudioAddressableKey).ConfigureAwait(true);

            await _templatesAudioService.WaitUntilAudioIsDone(playInstance);

        }

        /// <summary>
        /// The handler is async void, so the event system does not wait for playback; presses while
        /// the flag is off are ignored.
        /// </summary>
        async void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (!_playAudioOnClick)
            {
                return;
            }

            await PlayAudioClip();
        }
    }
}
