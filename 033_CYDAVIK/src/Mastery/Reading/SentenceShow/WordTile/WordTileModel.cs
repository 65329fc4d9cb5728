/*
 * Holds the word tile's view data, fixed at construction, which the view reads when it becomes
 * ready.
 */
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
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
