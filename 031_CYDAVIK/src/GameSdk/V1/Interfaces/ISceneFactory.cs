/*
 * Creates a scene for a game from a scene payload, by promise; ShouldLog is a settable flag.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface ISceneFactory
	{
		bool ShouldLog { get; set; }

		IPromise<IScene> Create(IGame game, IScenePayload scenePayload);
	}
}
