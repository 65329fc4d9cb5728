/*
 * Builds a scene GameObject for a game from the scene payload.
 */
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface ISceneSetupStrategy {
        GameObject Setup(IGame game, IScenePayload scenePayload);
    }
}
