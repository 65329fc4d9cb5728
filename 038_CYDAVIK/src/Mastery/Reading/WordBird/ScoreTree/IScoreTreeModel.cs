/*
 * Supplies the score tree view with its ViewData configuration.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.ScoreTree
{
	internal interface IScoreTreeModel
	{
		ScoreTreeViewData ViewData { get; }
	}
}
