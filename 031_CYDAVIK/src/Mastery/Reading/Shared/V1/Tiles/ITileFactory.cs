/*
 * Configured through a character or tile Setup overload, it then spawns tiles. The Create
 * overloads pick the tile by Tile.Size or by phoneme string and return either the GameObject or
 * the typed Tile component, with the material name defaulting to an empty string. The last
 * overload instead builds an ITileController from an int size and a model, with assignMaterial
 * defaulting to true.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Game;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using UnityEngine;
using IPromise = CYDAVIK.Promises.V1.Interfaces.IPromise;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    public interface ITileFactory
    {
        void Setup(CharacterSetupInfo characterSetupInfo);
        void Setup(TileSetupInfo tileSetupInfo);

        GameObject Create(Vector3 spawnPosition, Tile.Size tileSize, Transform containerTransform = null);
        GameObject Create(Vector3 spawnPosition, string phoneme, Transform containerTransform = null);
        TTile Create<TTile>(Vector3 spawnPosition, Tile.Size tileSize, Transform containerTransform = null, string material = "")
            where TTile : Tile;
        TTile Create<TTile>(Vector3 spawnPosition, string phoneme, Transform containerTransform = null, string material = "")
            where TTile : Tile;
        ITileController Create(Vector3 spawnPosition, int tileSize, ITileModel model, Transform containerTransform = null, bool assignMaterial = true, string material = "");
    }
}
