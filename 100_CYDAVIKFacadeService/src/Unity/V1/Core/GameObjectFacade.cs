/*
 * Facade that holds a GameObject as Target, settable only within this assembly.
 */
using CYDAVIK.FacadeService.Unity.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.FacadeService.Unity.V1.Core
{
    public class GameObjectFacade : IGameObject
    {
        public GameObject Target { get; internal set; }
    }
}
