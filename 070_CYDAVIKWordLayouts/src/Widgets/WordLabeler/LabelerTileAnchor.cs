/*
 * Holds one tile made by the tile factory, sizes itself around that tile, and reports taps on it.
 * CreateTile replaces any existing tile and maps the text length to a tile size. It then asks the
 * factory for a tile under this transform, moves the tile onto the Drag2DOrthographic camera
 * layer, and fits the RectTransform and BoxCollider2D to the tile. Zenject supplies the
 * dependencies through SetDependencies, which must run before CreateTile. A game-block event
 * switches pointer handling off and on. When handling is on, a tap raises TileClickedEvent and
 * then plays the tile's Tap animation.
 */
using System;
using System.Threading;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.EventsFramework;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using CYDAVIK.WordLayouts.Utilities;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.AddressableLoadingFramework;

using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TokensService;
using CYDAVIK.Reading.TokensService.Data;
using CYDAVIK.WordLayouts.Primitives;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

using Object = UnityEngine.Object;

namespace CYDAVIK.WordLayouts.Widgets.WordLabeler
{
    [RequireComponent(typeof(RectTransform))]
    public class LabelerTileAnchor : MonoBehaviour, IPointerDownHandler, ITileAnchor 
    {
        [SerializeField]
        private Renderer DropZoneRenderer;

        /// <summary>
        /// Texture offset that shows the drop zone as highlighted; HighlightDropZone uses (1,1)
        /// when it is not highlighted.
        /// </summary>
        private Vector2  _highlightOffset = new Vector2(0.505f, 1f);
        
        private ITileFactory                     _tileFactory;
        private ITemplateCameraUtilitiesProvider _templateCameraUtilitiesProvider;
        private ITemplatesAudioService           _templatesAudioService;
        private RectTransform                    _rectTransform;
        private GameBlockEvent                   _gameBlockEvent;
        private BoxCollider2D                    _boxCollider2DComponent;
        private IDropZone                        _dropZone;
        /// <summary>
        /// Set to false while a game block is active; only OnPointerDown reads it.
        /// </summary>
        private bool                             _interactable = true;

        public ITile                  InstancedTile { get; private set; }
        public TileMaterialColor      TileColor     { get; private set; }
        public TileComponents.TileTextData TileTextData  { get; private set; }
        public LetterTeam             LetterTeam    { get; private set; }
        public bool                   Locked        { get; private set; }
        /// <summary>
        /// Starts with an empty handler, so the event can be invoked when nothing has subscribed.
        /// </summary>
        public event Action<ITileAnchor>         TileClickedEvent = anchor => { };
        
        /// <summary>
        /// Zenject calls this when injecting dependencies. It also caches this object's
        /// RectTransform and BoxCollider2D, which CreateTile resizes later.
        /// </summary>
        [Inject]
        private void SetDependencies(
            ITileFactory                 tileFactory,
            ITemplateCameraUtilitiesProvider templateCameraUtilitiesProvider,
            ITemplatesAudioService            templatesAudioService,
            GameBlockEvent                    gameBlockEvent)
        {
            _rectTransform                    = transform as RectTransform;
            _boxCollider2DComponent           = GetComponent< BoxCollider2D >( );
            _tileFactory 			          = tileFactory;
            _templatesAudioService 			  = templatesAudioService;
            _templateCameraUtilitiesProvider  = templateCameraUtilitiesProvider;
            _gameBlockEvent                   = gameBlockEvent;
        }

        public async UniTask CreateTile(TileComponents.TileTextData tileTextData, TileMaterialColor tileMaterialColor = TileMaterialColor.Blue, bool playAudioOnClick = false, float tileSizeMultiplier = 1)
        {
            // DestroyImmediate removes the old tile in the same frame, so the old tile and the new
            // one never exist together.
            if(InstancedTile != null)
                DestroyImmediate( InstancedTile.GameObject );

            // Registers OnGameBlock every time CreateTile runs.
            _gameBlockEvent.Register( OnGameBlock );

            // create tile
            TileTextData = tileTextData;
            var    textLength = TileTextData.Text.Length;
            // Text lengths 1 to 9 map to sizes 1 to 9; any other length, including empty text,
            // falls to Size9. For example, "cat" gives Size3 and a 12-letter word gives Size9.
            TileSize tileSize = textLength switch
            {
                1 => TileSize.Size1,
                2 => TileSize.Size2,
                3 => TileSize.Size3,
                4 => TileSize.Size4,
                5 => TileSize.Size5,
                6 => TileSize.Size6,
                7 => TileSize.Size7,
                8 => TileSize.Size8,
                9 => TileSize.Size9,
                _ => TileSize.Size9
            };
            TileColor = tileMaterialColor;
            // Scale is the multiplier times 100, so the default multiplier of 1 gives a scale of
            // (100,100,100).
            var tileData = new TileData( TileTextData.Text, tileSize ) {
                TileMaterialColor = TileColor,
                Scale = Vector3.one * (tileSizeMultiplier * 100f)
            };
            var instancedTile = await _tileFactory.CreateTile( tileData, transform );
            InstancedTile = instancedTile;
            // InstancedTile is set before this check. When the factory returns null, the anchor
            // keeps no tile and is neither resized nor activated.
            if ( InstancedTile == null ) return;

            // converts the layers once loaded
            _templateCameraUtilitiesProvider.ConvertGameObjectToCameraLayer( "Drag2DOrthographic", InstancedTile.GameObject );
            
            // The tile sits half its height below the anchor's origin. The rect and the collider
            // both take the unscaled size times the multiplier, so the area that takes taps
            // matches the tile's size.
            var correctRectSize = TileSizing.UnscaledTileRectSize( tileSize ) * tileSizeMultiplier;
            InstancedTile.GameObject.transform.localPosition = new Vector3( 0, -( correctRectSize.y * 0.5f ), 0 );
            
            _rectTransform.sizeDelta      = correctRectSize;
            _boxCollider2DComponent.size  = correctRectSize;
            // The anchor is activated only after it has been sized; Clear deactivates it.
            gameObject.SetActive( true );
        }
        
        /// <summary>
        /// Stores the letter team, then passes a TileTextData built from its letters to the text
        /// overload along with the other arguments. The default color here is Green rather than
        /// Blue.
        /// </summary>
        public async UniTask CreateTile(LetterTeam letterTeam, TileMaterialColor tileMaterialColor = TileMaterialColor.Green, bool playAudioOnClick = false, float tileSizeMultiplier = 1)
        {
            LetterTeam = letterTeam;
            await CreateTile( new TileComponents.TileTextData( letterTeam.Letters , ""), tileMaterialColor,  playAudioOnClick , tileSizeMultiplier );
        }

        public void AddDropZone( IDropZone dropZone)
        {
            _dropZone = dropZone;
        }

        /// <summary>
        /// Only sets Locked; nothing in this class reads it.
        /// </summary>
        public void Lock()
        {
            Locked = true;
        }

        /// <summary>
        /// Object.Destroy removes the tile at the end of the frame, unlike the DestroyImmediate in
        /// CreateTile. TileTextData becomes null, so PlayAudioClip should only be called after a
        /// new CreateTile.
        /// </summary>
        public void Clear()
        {
            gameObject.SetActive( false );
            if ( InstancedTile != null )
            {
                Object.Destroy( InstancedTile.GameObject );
            }

            TileTextData = null;
        }

        /// <summary>
        /// Always returns false for this anchor.
        /// </summary>
        public bool IsSilentETile()
        {
            return false;
        }
        
        public IDropZone GetDropZone()
        {
            return _dropZone;
        }
        
        /// <summary>
        /// Looks up an IDragItem on this same object on every call; the result is null if none is
        /// attached.
        /// </summary>
        public IDragItem GetDragComponent()
        {
            return GetComponent< IDragItem >();
        }

        public GameObject GameObject => gameObject;
        
        /// <summary>
        /// Returns without playing anything when the tile has no audio key or cancellation was
        /// already requested. Otherwise it awaits the given animation on the tile. The token is
        /// checked only once, before the animation starts.
        /// </summary>
        public async UniTask PlayAudioClip(TilesAnimationType tilesAnimationType, CancellationToken cancellationToken = default)
        {
            if ( string.IsNullOrWhiteSpace( TileTextData.AudioAddressableKey ) )
                return;
            
            if ( cancellationToken.IsCancellationRequested )
                return;
            
            await InstancedTile.PlayAnimation(tilesAnimationType);
        }

        public void HighlightDropZone(bool highlight)
        {
            DropZoneRenderer.material.mainTextureOffset = highlight ? _highlightOffset : Vector2.one;
        }

        /// <summary>
        /// Ignores taps while the game is blocked. Otherwise it raises TileClickedEvent first, so
        /// listeners run before the Tap animation starts, and then awaits that animation.
        /// </summary>
        async void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if(!_interactable)
                return;
            
            TileClickedEvent?.Invoke(this);
            await InstancedTile.PlayAnimation(TilesAnimationType.Tap);
        }

        /// <summary>
        /// Receives the block state from GameBlockEvent; while blocked, the anchor ignores taps.
        /// </summary>
        private void OnGameBlock( bool isBlocked)
        {
            _interactable = !isBlocked;
        }
    }
    
}
