using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// A word tile's animator.
    /// </summary>
    internal interface IWordTileView : IView<IWordTileModel>
    {
        void Reset();
        void SetTrigger(string trigger);
    }
}
