using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// Passes reset and trigger calls on to the word tile's view.
    /// </summary>
    internal interface IWordTileController : IController<IWordTileModel, IWordTileView>
    {
        void Reset();
        void SetTrigger(string trigger);
    }
}
