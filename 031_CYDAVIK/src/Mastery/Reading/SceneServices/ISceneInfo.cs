/*
 * Describes a scene: its name and whether to push it onto a stack.
 */
namespace CYDAVIK.Mastery.Reading.SceneServices
{
	public interface ISceneInfo
	{
		bool PushToStack { get; }
		string SceneName { get; }
	}
}
