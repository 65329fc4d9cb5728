using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Exceptions;
using CYDAVIK.Reading.TilesService.Helpers;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.Reading.TilesService.Services
{
    /// <summary>
    /// This is the class that should be created when a Tile is needed.  Tile should not be created via an instantiate.
    /// </summary>
    public class TileFactory : ITileFactory
    {
        /// <summary>
        /// Colour picker state persists across tiles created by this factory until
        /// ResetRandomlyExhaustiveColorList is called.
        /// </summary>
        private AddressableLoader _addressableLoader;
        private GameObjectFactory _gameObjectFactory;
        private readonly ExhaustiveRandomColorPicker _colorPicker = new ExhaustiveRandomColorPicker();
 
        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader,GameObjectFactory gameObjectFactory)
        {
            _addressableLoader = addressableLoader;
            _gameObjectFactory = gameObjectFactory;
        }
        
        /// <summary>
        /// Creates a tile based on tileType passed in and parents it to the passed in parent transform.
        /// </summary>
        /// <param name="tileData">The type of tile to create.</param>
        /// <param name="parentTransform">The parent transform.</param>
        /// <returns>UniTask&lt;ITile></returns>
        public async UniTask<ITile> CreateTile(TileData tileData, Transform parentTransform)
        {
            return await CreateTheTile(tileData, parentTransform, false);
        }

        /// <summary>
        /// Creates a large font tile based on tileType passed in and parents it to the passed in parent transform.
        /// </summary>
        /// <param name="tileData">The type of tile to create.</param>
        /// <param name="parentTransform">The parent transform.</param>
        /// <returns>UniTask&lt;ITile></returns>
        public async UniTask<ITile> CreateLargeFontTile(TileData tileData, Transform parentTransform)
        {
            return await CreateTheTile(tileData, parentTransform, true);
        }

        /// <summary>
        /// Creates the tile based on tileType passed in and parents it to the passed in parent transform.
        /// Uses wide tile depending on useWideTiles flag passed in.
        /// </summary>
        /// <param name="tileData">The type of tile to create.</param>
        /// <param name="parentTransform">The parent transform.</param>
        /// <param name="useWideTiles">flag to use wide tiles.</param>
        /// <returns>UniTask&lt;ITile></returns>
        private async UniTask<ITile> CreateTheTile(TileData tileData, Transform parentTransform, bool useWideTiles)
        {
            //Get addressableKey based on tileType
            var tileAddressableKey = TileHelpers.DetermineTileAddressableKey(tileData.TileSize, useWideTiles);

            //load the gameObject for the addressableKey Tile type
            GameObject tileGO = await _addressableLoader.LoadAssetAsync<GameObject>(tileAddressableKey);
            // Both a failed load and a prefab without an ITile are reported as a bad addressable
            // key for the tile size.
            if (tileGO == null)
            {
                throw new TileServiceInvalidTileSizeAddressableKeyException(tileAddressableKey);
            }

            //create from factory (so zenject can inject).
            // A tile may be made under a hidden parent (a silent-e group's zones are shown once their tiles exist), so inactive ones count.
            ITile tile = _gameObjectFactory.Create(tileGO, parentTransform).GetComponentInChildren<ITile>(true);
            if (tile == null)
            {
                throw new TileServiceInvalidTileSizeAddressableKeyException(tileAddressableKey);
            }

            // Random is resolved to a concrete colour before Init, so tiles never store Random.
            // This writes into the caller's TileData.
            if (tileData.TileMaterialColor == TileMaterialColor.Random)
            {
                tileData.TileMaterialColor = _colorPicker.ResolveRandomColor(tileData.TileMaterialColor);
            }
            //initialize with items passed in.
            tile.Init(tileData);
            
            return tile;
        }

        /// <summary>
        /// This resets the random color picker so the colors can start over.
        /// </summary>
        public void ResetRandomlyExhaustiveColorList()
        {
            _colorPicker.ResetRandomlyExhaustiveColorList();
        }
    }
}
