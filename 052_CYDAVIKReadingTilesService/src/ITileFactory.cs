/*
 * Creates tiles asynchronously under a parent transform, with a large-font variant, and lets
 * callers restart the random color cycle.
 */
using CYDAVIK.Reading.TilesService.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService
{
    public interface ITileFactory
    {
        UniTask<ITile> CreateTile(TileData tileData, Transform parentTransform);
        UniTask<ITile> CreateLargeFontTile(TileData tileData, Transform parentTransform);
        void ResetRandomlyExhaustiveColorList();
    }
}
