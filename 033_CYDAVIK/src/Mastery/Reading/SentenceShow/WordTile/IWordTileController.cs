using CYDAVIK.Mastery.Reading.SentenceShow.GameWorld;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
    /// <summary>
    /// Passes reset and trigger calls on to the word tile's view.
    /// </summary>
    internal interface IWordTileController : IController<IWordTileModel, IWordTileView>
    {
        Transform MyTransform { get; set; }
        IGameWorldController WorldController { get; set; }
        void Reset();
        void SetTrigger(string trigger);
    }
}
