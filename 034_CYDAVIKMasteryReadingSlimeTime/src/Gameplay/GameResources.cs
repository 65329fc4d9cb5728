/*
 * Defines a single constant string used as a tag for grouping coroutines.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay
{
    internal class GameResources
    {
        public const string CoroutineTag = "slimetime.coroutines";
    }
}
