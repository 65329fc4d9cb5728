/*
 * Builds tiles. Setup takes shared tile info, and Create spawns a tile at a position, sized by
 * TileSize or chosen by phoneme. A tile comes back as a raw GameObject or as a typed Tile
 * subclass, with an optional parent transform and material name.
 */
using UnityEngine;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
	internal interface IWordBirdTileFactory
	{
		void Setup(TileSetupInfo tileSetupInfo);
		GameObject Create(Vector3 spawnPosition, TileSize tileSize, Transform containerTransform = null);
		TTile Create<TTile>(Vector3 spawnPosition, TileSize tileSize,
			Transform containerTransform = null, string material = "") where TTile : global::CYDAVIK.Mastery.Reading.Shared.V1.Tiles.Tile;

		GameObject Create(Vector3 spawnPosition, string phoneme, Transform containerTransform = null);
		TTile Create<TTile>(Vector3 spawnPosition, string phoneme,
			Transform containerTransform = null, string material = "") where TTile : global::CYDAVIK.Mastery.Reading.Shared.V1.Tiles.Tile;
	}
}
