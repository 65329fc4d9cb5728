/*
 * Tile data: SetupModel(int) sets the size, and the other overload sets the value, sound id,
 * index, interactability and analytics tag; through this interface, Index and TileSize change only
 * by SetupModel.
 */
using System;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    public interface ITileModel
    {
        void SetupModel(int tileSize);
        void SetupModel(string tileValue, string soundId, int index, bool interactable, string analyticsTag);

        string TileValue { get; set; }
        string SoundId { get; set; }
        bool Interactable { get; set; }
        int Index { get; }
        int TileSize { get; }
        string AnalyticsTag { get; set; }
    }
}
