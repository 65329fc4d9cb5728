/*
 * A request that also carries the GameObject a view lives on; UnityViewStrategy and
 * UnityMvcFactory find it by a type check, so WithModel returning IMvcRequest does not lose the
 * root.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.SpruceMVC.Unity.Core
{
    public class UnityMvcRequest : MvcRequest, IUnityMvcRequest
    {
        public GameObject RootGameObject { get; private set; }

        public IUnityMvcRequest WithRootGameObject(GameObject rootGameObject)
        {
            RootGameObject = rootGameObject;
            return this;
        }
    }

    public class UnityMvcRequestFactory : IUnityMvcRequestFactory
    {
        public IUnityMvcRequest Create()
        {
            return new UnityMvcRequest();
        }
    }
}
