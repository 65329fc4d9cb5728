/*
 * Makes a plain GameObject named "Scene" for non-canvas games; the game and payload are ignored.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Factories.Strategies
{
    public class GenericSceneSetupStrategy : ISceneSetupStrategy
    {
        public GameObject Setup(IGame game, IScenePayload scenePayload)
        {
            return new GameObject("Scene");
        }
    }
}
