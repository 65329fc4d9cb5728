namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// Holds the view data the word tile view reads when it is ready.
    /// </summary>
    internal interface IWordTileModel
    {
        WordTileViewData ViewData { get; }
    }
}
