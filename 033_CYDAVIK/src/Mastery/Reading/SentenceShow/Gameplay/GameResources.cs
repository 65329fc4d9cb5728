namespace CYDAVIK.Mastery.Reading.SentenceShow.Gameplay
{
	/// <summary>
	/// Define resources which, for example, are used inside controllers.
	/// </summary>
	internal class GameResources
	{
		/// <summary>
		/// Tag shared by this game's coroutines, so they can be grouped and managed together.
		/// </summary>
		public const string CoroutineTag = "SentenceShow.coroutines";
	}
}
