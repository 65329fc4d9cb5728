/*
 * Builds a new GameObjectFacade per call, with the given GameObject as Target and no check on it.
 */
using CYDAVIK.FacadeService.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.FacadeService.Unity.V1.Core
{
    public class GameObjectFacadeProvider : IFacadeProvider
    {
        public object Create(GameObject target)
        {
            return new GameObjectFacade { Target = target };
        }
    }
}
