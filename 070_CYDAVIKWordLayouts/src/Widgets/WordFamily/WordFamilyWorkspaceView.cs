/*
 * Lays out the word-family workspace. It trims and centres the slots that hold the family tiles,
 * builds tiles through the injected tile factory, hands the slots out in order, and runs the
 * merge, morph and rime banner effects. OnInit must run first, because it fixes the slot list that
 * GetNextParentForTile walks. The factory arrives through Zenject's injection method and must be
 * set before CreatTileWithAnchor is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily
{
    public class WordFamilyWorkspaceView : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> _tileParents; 
        /// <summary>
        /// Index of the next slot to hand out; it starts at 0 and is never reset.
        /// </summary>
        private int tileParentItorator;
        /// <summary>
        /// Slot count that _tileParents is expected to start with; after OnInit it equals the tile
        /// count.
        /// </summary>
        private int totalParentTiles = 6;
        [SerializeField] private WordFamilyCATileTrayView _caTileTrayView;
        [SerializeField] private Transform _cAStartPosition;
        [SerializeField] private Transform _dropZone;
        [SerializeField] private SpriteRenderer _dropZoneImage;
        [SerializeField] private Transform _rimeTileParent;
        [SerializeField] private Color _dropZoneColor;
        [SerializeField] private Color _dropZoneHihglight;
        [SerializeField] private Color _dropZoneCAHihglight;
        [SerializeField] private Color _dropZoneWAHihglight;

        [SerializeField] private GameObject _morphEffect;

        [SerializeField] private TextMeshProUGUI BannerText;
            
        protected ITileFactory _tileFactory;
        private Tweener _currentMoveTweenInstance;

        private const string RoundEndCelebration = "RoundEndCelebration";

        [Inject]
        public void InjectDependencies(ITileFactory tileFactory)
        {
            _tileFactory = tileFactory;
        }
        
        public List<Transform> TileParents => _tileParents;
        public WordFamilyCATileTrayView CATileTray => _caTileTrayView;

        public Transform CAStartPosition => _cAStartPosition;
        public Transform DropZone => _dropZone; 
        public SpriteRenderer DropZoneImage => _dropZoneImage;
        
        public Transform RimeTileParent => _rimeTileParent;
        
        public Color DropZoneColor => _dropZoneColor;
        public Color DropZoneHighlight => _dropZoneHihglight; 
        public Color DropZoneCAHighlight => _dropZoneCAHihglight; 
        public Color DropZoneWAHighlight => _dropZoneWAHihglight; 
        
        
        public GameObject MorphEffect => _morphEffect;

        public async UniTask OnInit(WordFamilyWorkspaceData data)
        {
            var numberOfTiles = data.WordFamilyTiles.Count;
            // ShiftDragTiles must run before SetMaxNumberParentTiles. Both bodies run
            // synchronously, and once totalParentTiles is set to the tile count, ShiftDragTiles
            // would always return early.
            ShiftDragTiles(numberOfTiles);
            SetMaxNumberParentTiles(numberOfTiles);
            DropZoneImage.color = _dropZoneColor;
        }

        /// <summary>
        /// Removes entries at index numberOfTiles once for each slot past the tile count. With 6
        /// slots and 4 tiles, for example, i = 4 and 5 each remove index 4, which leaves 4 slots.
        /// With more tiles than slots, nothing is removed.
        /// </summary>
        private async UniTask SetMaxNumberParentTiles(int numberOfTiles)
        {
            for (int i = 0; i < totalParentTiles; i++)
            {
                if(i >= numberOfTiles)
                    _tileParents.RemoveAt(numberOfTiles);
            }
            totalParentTiles = numberOfTiles;
        }
            
        private async UniTask ShiftDragTiles(int numberOfTiles)
        {
            // Only an odd tile count below the full slot count needs recentring.
            if (numberOfTiles == totalParentTiles || numberOfTiles % 2 == 0)
                return;
            
            // The offset is half the spacing between the first two slots. With slots at x = 0 and
            // x = 2 it is 1, and the transform holding the first slot moves right by 1. This needs
            // at least two slots.
            var offSetX = ( _tileParents[1].localPosition.x - _tileParents[0].localPosition.x) / 2;
            var newPos = _tileParents[0].parent.localPosition.x + offSetX;
            _tileParents[0].parent.localPosition = new Vector3(newPos, _tileParents[0].parent.localPosition.y, _tileParents[0].parent.localPosition.z);
        }
            
        /// <summary>
        /// Returns the empty anchor object named after the letters, not the tile itself. The tile
        /// is created as the anchor's child, so callers move the anchor.
        /// </summary>
        public async UniTask<GameObject> CreatTileWithAnchor(string letters, TileMaterialColor tileMaterialColor, TileSize tileSize, Transform parent)
        {
            var container = new GameObject(letters);
            container.transform.SetParent(parent);
            container.transform.localPosition = Vector3.zero;
                
            // The phoneme type comes from the letters; letters that are not a PhonemeType name
            // become NA.
            var tileData = new TileData(letters, tileSize)
            {
                TileMaterialColor = tileMaterialColor,
                PhonemeType = ParseEnum(letters),
            };

            var tile =  await _tileFactory.CreateTile(tileData, container.transform);
            // Reset after creation so the tile sits exactly on the anchor's origin.
            tile.GameObject.transform.localPosition = Vector3.zero;

            return container;
        }
        
        public static PhonemeType ParseEnum(string value)
        {
            // Enum.TryParse is case-sensitive here, and a numeric string parses to that number
            // even when no member has that value.
            return Enum.TryParse(value, out PhonemeType result) ? result : PhonemeType.NA;
        }

        /// <summary>
        /// Hands out slots in list order. After every slot has been used, the next call throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Transform GetNextParentForTile()
        {
            var parent = _tileParents[tileParentItorator];
            tileParentItorator++;
            return parent;
        }

        /// <summary>
        /// Nudges the two tiles 0.005 world units toward each other over 0.25 s. The first tween is
        /// not awaited, so both tweens run together, and the method finishes when the family tile's
        /// tween ends.
        /// </summary>
        public  async UniTask TweenTileMerge(Transform draggedTile, Transform familyTile)
        {
            var mergeDuration = .25f;
            var offset = .005f;
            var draggedTilePos = draggedTile.position;
            var draggedTileTargetPos = new Vector3(draggedTilePos.x +offset, draggedTilePos.y, draggedTilePos.z);
            TweenTileToLocation(draggedTile, draggedTileTargetPos, mergeDuration);
            
            var familyTilePos = familyTile.position;
            var familyTileTargetPos = new Vector3(familyTilePos.x - offset , familyTilePos.y, familyTilePos.z);
            await TweenTileToLocation(familyTile, familyTileTargetPos, mergeDuration);
        }

        /// <summary>
        /// Shows the morph effect for one second, then hides it; callers that await this wait that
        /// long.
        /// </summary>
        public async UniTask MorphEffectActivateion()
        {
            Debug.Log("morph tile set active");
            MorphEffect.SetActive(true);
            await UniTask.Delay(TimeSpan.FromSeconds(1));
            MorphEffect.SetActive(false);
            Debug.Log("end morph tile set inactive");
        }

        /// <summary>
        /// Moves in world space, not local space, and completes when DOTween finishes the move.
        /// </summary>
        public async UniTask TweenTileToLocation(Transform tile, Vector3 newLocation, float duration = .5f)
        {
            await tile.DOMove(newLocation, duration).SetEase(Ease.Flash).AsyncWaitForCompletion();
        }

        /// <summary>
        /// Returns at once, without waiting for the fade. The coroutine belongs to this
        /// MonoBehaviour, so disabling it stops the fade.
        /// </summary>
        public async UniTask fadeInRimeBanner(string rimeText)
        {
            // A rime of "at", for example, is shown as "-at".
            BannerText.text = "-" + rimeText;
            StartCoroutine(FadeIn(BannerText));
        }
        
        IEnumerator FadeIn(TextMeshProUGUI txt)
        {
            // Alpha rises by the frame time each frame, so the fade takes about one second. The
            // colour is forced to white, and the last alpha can stop just below 1.
            for (float i = 0; i <= 1f; i += Time.deltaTime)
            {
                txt.color = new Color(1, 1, 1, i);
                yield return null;
            }
        }
    }
}
