/*
 * Makes a plain GameObject named "Game" for non-canvas games; the payload is ignored.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Factories.Strategies
{
    public class GenericGameSetupStrategy : IGameSetupStrategy
    {
        public GameObject Setup(IGamePayload instance)
        {
            return new GameObject("Game");
        }
    }
}
