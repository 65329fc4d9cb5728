/*
 * Kinds of reading activity, from books and games to puzzles and tutorials.
 */
namespace CYDAVIK.Mastery.Reading.Activities
{
	public enum ActivityType
	{
		Book,
		Game,
		TBD,
		CvcActivity,
		Extensive,
		MasterSoundBlaster,
		Puzzle,
		Tutorial
	}
}
