/*
 * Carries the WordTileViewData given at construction, which WordTileView reads in OnReady for
 * animator names and the text object path.
 */
using UnityEngine;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.Mastery.Reading.Utilities;
namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{

    internal class WordTileModel : IWordTileModel
    {
        public WordTileViewData ViewData { get; private set; }

        public WordTileModel(WordTileViewData viewData)
        {
            ViewData = viewData;
        }
    }
}
