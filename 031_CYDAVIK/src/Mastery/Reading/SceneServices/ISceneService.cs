/*
 * Reports the current scene name and changes scene from an ISceneInfo.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SceneServices
{
	public interface ISceneService
	{
		string CurrentSceneName { get; }
		IPromise ChangeScene(ISceneInfo sceneInfo);
	}
}
