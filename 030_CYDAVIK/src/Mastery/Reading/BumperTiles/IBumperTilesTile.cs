/*
 * A letter tile: Setup assigns its letter, Correct marks it, and AllowInteractions gates input.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    internal interface IBumperTilesTile : ITile
    {
        void Init();

        string Letter { get; }
        bool Correct { get; }
        bool AllowInteractions { get; set; }
        void Setup(string letter);
    }
}
