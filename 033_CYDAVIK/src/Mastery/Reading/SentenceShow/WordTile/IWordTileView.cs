using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// A word tile's animator; TextGameObject holds the word text.
    /// </summary>
    internal interface IWordTileView : IView<IWordTileModel>
    {
        GameObject TextGameObject { get; }
        void Reset();
        void SetTrigger(string trigger);
    }
}
