/*
 * Holds the shared tag under which this game's timed waits are run.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay
{
	internal class GameResources
	{
		public const string CoroutineTag = "soundhound.coroutines";
	}
}
