/*
 * Loads a scene by name and returns a promise.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SceneServices
{
	public interface ISceneLoader
	{
		IPromise Load(string sceneName);
	}
}
