/*
 * Holds the coroutine tag string for the word game.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.Gameplay
{
	internal class GameResources
	{
		public const string CoroutineTag = "wordbird.coroutines";
	}
}
