/*
 * Declares the score tree controller. It is set up with a round count, adds tiles, reports maximum
 * and current counts, returns a tile by nest index and can be disposed.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.ScoreTree
{
    internal interface IScoreTreeController : IController<IScoreTreeView>
    {
        void Setup(int numRounds);
        void AddTileToScoreTree(ITileController tile);
        int GetMaxNumScoreTreeNests();
        int GetCurrNumScoreTreeTiles();
        ITileController GetScoreTreeTile(int nestIndex);
        bool DidCompleteScoreTree();
        void Dispose();
    }
}
