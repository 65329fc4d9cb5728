/*
 * Supplies the word tile view with its ViewData configuration.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
	internal interface IWordTileModel
	{
		WordTileViewData ViewData { get; }
	}
}
