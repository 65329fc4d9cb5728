using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// Builds tiles from the prefabs and materials of the TileSetupInfo given to Setup.
    /// </summary>
    internal interface ISentenceShowTileFactory
    {
        void Setup(TileSetupInfo tileSetupInfo);
        /// <summary>
        /// An empty or unknown material name gives a random material of the set.
        /// </summary>
        TTile Create<TTile>(Vector3 spawnPosition, TileSize tileSize, Transform containerTransform = null, string material = "") where TTile : Tile;
    }
}
