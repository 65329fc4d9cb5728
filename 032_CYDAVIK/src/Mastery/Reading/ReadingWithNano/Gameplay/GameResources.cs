/*
 * Declares one string constant, CoroutineTag, named as a coroutine tag.
 */
namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    internal class GameResources
    {
        public const string CoroutineTag = "readingwithnano.coroutines";
    }
}
