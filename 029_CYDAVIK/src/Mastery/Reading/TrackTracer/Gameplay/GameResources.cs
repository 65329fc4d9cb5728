namespace CYDAVIK.Mastery.Reading.TrackTracer.Gameplay
{
    internal class GameResources
    {
        /// <summary>
        /// Coroutines started under this tag can all be stopped together by killing the tag.
        /// </summary>
        public const string CoroutineTag = "TrackTracer.coroutines";//using this allows us to kill the coroutines.
    }
}
