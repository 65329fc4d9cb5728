/*
 * Builds the scene objects for a word family workspace from its data, using the view's tile
 * factory. SetupAnswers must run first, because both the draggable tiles and the CA tiles read the
 * Answer it fills in. Draggables come from the shuffled tile list and are registered with the
 * drag-and-drop service using 3D colliders. CA tiles are created hidden at a shared start
 * position, and the list returned is shuffled. The rime tile and the drop zone are each set up
 * once, and every created tile is moved to the Activity3DPerspective camera layer.
 */
using System.Collections.Generic;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.Data.SchemaConfigData;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Services;
using CYDAVIK.WordLayouts.Widgets.WordFamily.Tile;
using Cysharp.Threading.Tasks;
using UnityEngine;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;

namespace CYDAVIK.WordLayouts.Widgets.WordFamily
{
    public class WordFamilyViewSetup
    {
        protected ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        protected IDragAndDropService _dragAndDropService;

        public WordFamilyViewSetup(
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            IDragAndDropService dragAndDropService)
        {
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _dragAndDropService = dragAndDropService;
        }
        /// <summary>
        /// Cuts the rime's length off the end of each label. For example, with rime "at" (length 2)
        /// and label "cat" (length 3), lenOfAnswer is 1 and Remove(1, 2) leaves "c". Only lengths
        /// are compared, never letters. A label shorter than the rime gives a negative start, and
        /// Remove throws ArgumentOutOfRangeException.
        /// </summary>
        public async UniTask SetupAnswers(WordFamilyWorkspaceData data){
            int lenOfRime = data.RimeTileLabel.Length;
            
            foreach(var tile in data.WordFamilyTiles){
                int lenOfTile = tile.Label.Length;
                int lenOfAnswer = lenOfTile-lenOfRime;
                tile.Answer = tile.Label.Remove(lenOfAnswer, lenOfRime); 
            }
        }

        public async UniTask<List<WordFamilyDragTile>> SetupDraggables(
            WordFamilyWorkspaceData data,
            WordFamilyWorkspaceView view)
        {

            List<WordFamilyDragTile> dragList = new List<WordFamilyDragTile>();
            // Shuffles data.WordFamilyTiles in place, so every later reader of the data, including
            // SetupCATiles, sees the new order.
            RandomizeList(data.WordFamilyTiles);

            foreach (var tile in data.WordFamilyTiles)
            {
                // Tiles are awaited one at a time, so GetNextParentForTile is called in the
                // shuffled order.
                var draggableView = (WordFamilyDragTile) await CreateDraggableView(tile, view);
                dragList.Add(draggableView);
            }
            return dragList;
        }
    
        protected async UniTask<IDragItem> CreateDraggableView(
            WordFamilyTileData wordFamilyTileData,
            WordFamilyWorkspaceView view)
        {
            // The tile shows the Answer text, and its size comes from the length of that answer.
            var rootGameObject = await view.CreatTileWithAnchor(wordFamilyTileData.Answer,
                TileMaterialColor.Yellow, Reading.TilesService.Helpers.TileHelpers.GetTileSizeBasedOnTextLength(wordFamilyTileData.Answer.Length), view.GetNextParentForTile());
            
            var wordFamilyTileInfo = rootGameObject.AddComponent<WordFamilyTileInfo>();
            wordFamilyTileInfo.Init(wordFamilyTileData.Answer, wordFamilyTileData.TileFragmentVO, rootGameObject.GetComponentInChildren<CYDAVIK.Reading.TilesService.Services.Tile>());

            var dragItemData = new DragItemData()
            {
                DragDropColliderType = DragDropColliderType.Collider_3D
            };
            // The answer text is the label registered with the drag service. The cast on the next
            // line throws if the service returns a different type.
            var wordFamilyDraggableView = _dragAndDropService.RegisterDragItem<WordFamilyDragTile>(rootGameObject, wordFamilyTileInfo.Label, dragItemData);
            ((WordFamilyDragTile) wordFamilyDraggableView).Init(wordFamilyTileInfo);
            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", rootGameObject);
            return wordFamilyDraggableView;
        }

        /// <summary>
        /// Creates one CA tile per word family tile, carrying the full label, the word audio, the
        /// narrator audio and the answer. The result is then shuffled, so its order does not follow
        /// the data order.
        /// </summary>
        public async UniTask<List<WordFamilyCATileInfo>> SetupCATiles(WordFamilyWorkspaceData data, WordFamilyWorkspaceView view)
        {
            List<WordFamilyCATileInfo> wordFamilyCaTileInfos = new List<WordFamilyCATileInfo>();

            for (var i = 0; i < data.WordFamilyTiles.Count; i++)
            {
                var tile = data.WordFamilyTiles[i];
                string label = tile.Label;
                var dragItem = await CreateCATile(label,tile.WordVO,tile.WordVONarrator,tile.Answer, view);
                wordFamilyCaTileInfos.Add(dragItem);
            }
            RandomizeList(wordFamilyCaTileInfos);
            return wordFamilyCaTileInfos;
        }

        protected async UniTask<WordFamilyCATileInfo> CreateCATile(string label,string audio,string narratorVO, string correctAnswer, WordFamilyWorkspaceView view)
        {
            var rootGameObject = await view.CreatTileWithAnchor(label, TileMaterialColor.Yellow, Reading.TilesService.Helpers.TileHelpers.GetTileSizeBasedOnTextLength(label.Length), view.CAStartPosition);
            // Scales the tile's height to 90% and leaves width and depth unchanged.
            rootGameObject.transform.localScale = new Vector3(1f,0.9f,1f);
            var wordFamilyCATileInfo = rootGameObject.AddComponent<WordFamilyCATileInfo>();

            wordFamilyCATileInfo.Init(label,audio,narratorVO,correctAnswer,rootGameObject.GetComponentInChildren<CYDAVIK.Reading.TilesService.Services.Tile>());

            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", rootGameObject);
            // Created inactive, so the tile stays hidden until something enables it.
            rootGameObject.SetActive(false);

            return wordFamilyCATileInfo;
        } 

        /// <summary>
        /// Registers the view's existing drop zone object with a 3D collider type, passing that
        /// object's own transform as the last argument.
        /// </summary>
        public async UniTask<IDropZone> SetupDropZone(WordFamilyWorkspaceView view)
        {
            var caDropZoneGameObject = view.DropZone.gameObject;
            var dropzoneData = new DropZoneData()
            {
                DragDropColliderType = DragDropColliderType.Collider_3D
            };
            
            return _dragAndDropService.RegisterDropZone<DefaultDropZone>(
                caDropZoneGameObject, dropzoneData,caDropZoneGameObject.transform);
        }


        public async UniTask<WordFamilyRimeTile> SetupRimeTile(WordFamilyWorkspaceData data, WordFamilyWorkspaceView view)
        {
            // The rime tile is built under RimeTileParent and sized by the length of the rime
            // label.
            var rootGameObject = await view.CreatTileWithAnchor(data.RimeTileLabel, TileMaterialColor.Yellow, Reading.TilesService.Helpers.TileHelpers.GetTileSizeBasedOnTextLength(data.RimeTileLabel.Length), view.RimeTileParent);
            var wordFamilyRimeTileInfo = rootGameObject.AddComponent<WordFamilyRimeTile>();
            wordFamilyRimeTileInfo.Init(data.RimeTileLabel,data.RimeTileVO,rootGameObject.GetComponentInChildren<CYDAVIK.Reading.TilesService.Services.Tile>());

            _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", rootGameObject);
            
            return wordFamilyRimeTileInfo;
        }
        /// <summary>
        /// An in-place Fisher–Yates shuffle. At step i, an index from i to Count−1 is drawn (the
        /// int overload of Random.Range excludes its maximum) and swapped into position i. For
        /// example, with three items, step 0 picks from 0–2, step 1 from 1–2, and step 2 swaps with
        /// itself. Empty and single-item lists are left unchanged.
        /// </summary>
        private void RandomizeList<T>(List<T> list)
        {
            var size = list.Count;
            for (var i = 0; i < size; i++)
            {
                var temp = list[i];
                var randomIndex = UnityEngine.Random.Range(i, list.Count);
                list[i] = list[randomIndex];
                list[randomIndex] = temp;
            }
        }
    }
}
